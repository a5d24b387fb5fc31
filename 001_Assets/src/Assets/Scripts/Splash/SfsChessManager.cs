using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Invitation;
using Sfs2X.Entities.Variables;
using Sfs2X.Util;
using UnityEngine;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

/// <summary>
/// Scene singleton published through the static Instance in Awake; it overrides the event callbacks
/// of SfsBaseManager and keeps all per-room game state for the client.
/// </summary>
public class SfsChessManager : SfsBaseManager
{
    /// <summary>
    /// These three statics track consecutive rank games against one opponent. HandleGameOver sets
    /// the count to 1 for a new opponent and increments it for the same one. PlayNowRank clears the
    /// tracking after an hour, and ClearAfterGameOver sends the player back to matchmaking once the
    /// count reaches the configured maximum.
    /// </summary>
    public static string _lastRankEnemyId;
    /// <summary>
    /// -1 before any rank game; PlayNowRank resets it to 0 once the last match is more than 3600
    /// seconds old.
    /// </summary>
    public static int _lastRankMatchCount = -1;
    /// <summary>
    /// Time of the last finished rank game; PlayNowRank compares against it only while
    /// _lastRankEnemyId is non-empty.
    /// </summary>
    public static System.DateTime _lastRankTime = System.DateTime.MinValue;
    /// <summary>
    /// ConnectServer dereferences this for host, port and login name and parses its port with
    /// int.Parse, so it has to be filled before that call.
    /// </summary>
    public static DGameInfo _gameInfo = null;
    public static GamePlayType _lobbyGameType;
    /// <summary>
    /// Room ids carried across a reconnect. ShowPopupReconnect and ShowWaitJoinRoom store them;
    /// HandleReconnectLobby joins the room (as player or as spectator) and clears them once the
    /// client is back in the Lobby. fastJoinRoomId may also hold the key "find_ranking", which
    /// starts a rank search instead of a join.
    /// </summary>
    public static string fastJoinRoomId = "", fastViewRoomId = "";
    /// <summary>
    /// Placed in viewerSideId when a spectator has no player to follow; IsViewer still returns true
    /// for it because the string is non-empty.
    /// </summary>
    public const string VIEWER_WAITING_KEY = "@:::viewer_waiting";

    /// <summary>
    /// User to invite as soon as the next HandlePlayingInfo has built the room; it is cleared right
    /// after the invite is sent.
    /// </summary>
    public static User _userAutoInvite = null;

    /// <summary>
    /// Set in Awake; handlers and delayed lambdas call back through it.
    /// </summary>
    public static SfsChessManager Instance = null;

    /// <summary>
    /// Game screen layer set by InitGame; one branch of OnUserExitRoomResponse nulls it after
    /// closing, and several handlers return early while it is null.
    /// </summary>
    public LGamePlay uiGamePlay;

    /// <summary>
    /// The two board seats as this client shows them: for a player, playerMe is the local user; for
    /// a spectator, playerMe is the followed player named in viewerSideId, or an empty GamePlayer
    /// while waiting.
    /// </summary>
    public GamePlayer playerMe = null, playerEnemy = null;
    /// <summary>
    /// Parsed copy of the room variable "roomDetails"; ReloadRoomDetail replaces it, and several
    /// queries (IsPlayerFull, IsBanId, IsRemoveBanId, GetPinMessage) refresh it as a side effect.
    /// </summary>
    public SfsRoomDetail roomGameData;

    /// <summary>
    /// Results of the last room search: the All list holds every found room, and the other two hold
    /// the rooms whose GroupId is "games" or "tournaments".
    /// </summary>
    public SfsRoomList sfsRoomAllList = null, sfsRoomGameList = null, sfsRoomTournamentList = null;
    /// <summary>
    /// Invoked after a room search reply, and also by FindRoom when the 10-second throttle skips
    /// the request.
    /// </summary>
    public System.Action OnFindRoomDone = null;

    /// <summary>
    /// viewerSideId is null or empty for a player and holds a followed player id or
    /// VIEWER_WAITING_KEY for a spectator; masterId and playerRed hold the server's room-master and
    /// red-side user ids.
    /// </summary>
    private string viewerSideId = null, masterId = null, playerRed = null;

    /// <summary>
    /// Set when the other player has readied; AutoStartGame consumes it to send startGame. It is
    /// cleared on start, on each playing-info reload and when a player leaves.
    /// </summary>
    public bool isEnemyReady = false;
    /// <summary>
    /// True after a game ending with win type QUIT, or when IEWaitCloseGamePlay defers a close;
    /// together with isMeClickQuit it makes ClearAfterGameOver close the game screen instead of
    /// resetting it.
    /// </summary>
    private bool isQuit = false;

    /// <summary>
    /// Set by SendQuitGame and reset by InitGame and CloseRecordAndReopenRoom.
    /// </summary>
    private bool isMeClickQuit = false;
    /// <summary>
    /// Records whether this client answered the last draw or red-swap prompt; the rejection notices
    /// in the Handle...Confirm methods depend on it.
    /// </summary>
    private bool isMeConfirm = false;

    /// <summary>
    /// Server-supplied role from getPlayingInfo; "admin" and "clanMaster" make IsAdmin true, and it
    /// becomes "" when the reply carries no role.
    /// </summary>
    public string role = null;

    /// <summary>
    /// Time of the last room search or its reply, read by CheckCanFindRoom; MinValue lets the first
    /// search through.
    /// </summary>
    private System.DateTime lastFindRoom = System.DateTime.MinValue;
    /// <summary>
    /// Chat histories capped at 100 entries by AddSfsMessage and AddSfsMessageLobby; the room list
    /// is replaced on each playing-info reload and when the spectator history arrives.
    /// </summary>
    public System.Collections.Generic.List<SfsMessage> sfsMessagesLobby = null;
    public System.Collections.Generic.List<SfsMessage> sfsMessages = null;
    /// <summary>
    /// INIT until playing info arrives, then WAITING, PLAYING or GAMEOVER; most server handlers
    /// ignore events while it is INIT.
    /// </summary>
    private GameState gameState = GameState.INIT;

    /// <summary>
    /// Non-null while live server events feed a replay view instead of the board. IEWaitReconnect
    /// sets "KYPHO" before a resync, and the handlers also recognise "EVALSCORE". While it is set,
    /// move and game-over events go to the record views and many handlers return early.
    /// </summary>
    public string recordType = null;
    /// <summary>
    /// Makes HandlePlayingInfo send its screen-view analytics event only once per InitGame.
    /// </summary>
    private bool isTracked = false;

    public string vanIdGameOver = null;

    #region stack wait

    /// <summary>
    /// Handles of the running coroutines, so each Start... method can stop its previous instance
    /// first; null means that routine is not running.
    /// </summary>
    private IEnumerator ieWaitClosePlay = null;
    private IEnumerator ieWaitEventMove = null;
    private IEnumerator ieWaitReconnect = null;

    /// <summary>
    /// True from a start event until the first turn update is accepted; while it is true,
    /// HandleUpdateCurrentTurn skips the added-time effects and does not compare against
    /// lastPlayerCurrentTurn.
    /// </summary>
    private bool isJustStartGame = false;

    /// <summary>
    /// Moment the app was paused during a game as a player; MinValue means there is no in-game
    /// pause to check on resume.
    /// </summary>
    private System.DateTime timePauseIngame = System.DateTime.MinValue;

    /// <summary>
    /// Id of the player whose turn the server last announced, and of the player who last moved.
    /// After a normal move the two differ. The handlers start a resync when the same id arrives
    /// twice in a row.
    /// </summary>
    private string lastPlayerCurrentTurn;
    private string lastPlayerMove;

    #endregion

    /// <summary>
    /// Group name of the pending room search; OnRoomFindResponse uses it to decide which list the
    /// results replace.
    /// </summary>
    private string lastGroupNameRoomFind;
    /// <summary>
    /// Holds either the LReconnect or the LWaitJoinRoom layer; ClearReconnect closes it once the
    /// rejoin finishes or fails.
    /// </summary>
    private VKLayer uiReconnect;
    /// <summary>
    /// Chooses, in HandleGameLog, whether the downloaded log feeds the score-evaluation view or the
    /// game record view.
    /// </summary>
    private bool isLogEvalScore;
    /// <summary>
    /// Player id a spectator was following before a resync; HandlePlayingInfo uses it once to keep
    /// the same side and then clears it.
    /// </summary>
    private string recordViewer;
    /// <summary>
    /// GroupId of the joined room saved by HandlePlayingInfo, so IsRankMatch has a cached answer
    /// besides LastJoinedRoom.
    /// </summary>
    private string roomGroupId;


    /// <summary>
    /// Registers the singleton and creates empty room lists, so searches and room queries find
    /// non-null lists before any reply.
    /// </summary>
    public void Awake()
    {
        lastGroupNameRoomFind = "";
        lastFindRoom = System.DateTime.MinValue;

        Instance = this;

        sfsRoomAllList = new SfsRoomList();
        sfsRoomGameList = new SfsRoomList();
        sfsRoomTournamentList = new SfsRoomList();
    }

    /// <summary>
    /// Closes the server connection on app exit if a client was created.
    /// </summary>
    private void OnApplicationQuit()
    {
        if (_sfs != null)
        {
            SFSDisconnect();
        }
    }

    /// <summary>
    /// Pausing during a live game as a player records the time. On resume, an absence of 10 seconds
    /// up to just under 60 starts an immediate resync, and 60 seconds or more shows the reconnect
    /// popup. Example: 30 s away gives secondDiff 30, so StartWaitReconnect(99999) re-requests the
    /// room state on the next frame. Under 10 s nothing happens.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
        if (pauseStatus)
        {
            if (_sfs != null && gameState == GameState.PLAYING && !IsViewer())
            {
                timePauseIngame = System.DateTime.Now;
            }
            else
            {
                timePauseIngame = System.DateTime.MinValue;
            }
        }
        else
        {
            if (timePauseIngame != System.DateTime.MinValue)
            {
                double secondDiff = (System.DateTime.Now - timePauseIngame).TotalSeconds;
                if (secondDiff >= 10)
                {
                    if (secondDiff < 60)
                    {
                        // A turn time above 99990 makes IEWaitReconnect skip the turn check and go
                        // straight to re-requesting the playing info; it does nothing unless
                        // gameState is still PLAYING.
                        Instance.StartWaitReconnect(99999);
                    }
                    else
                    {
                        ShowPopupReconnect();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Routes each extension reply by its "command" string. A reply carrying a "description" key is
    /// an error reply: a non-empty text is shown as an error notice, and only a few commands get a
    /// follow-up (hiding the loader, undoing a refused move, refreshing the room log). Replies
    /// without it go to the matching Handle method, and unknown commands are ignored.
    /// </summary>
    public override void OnExtensionResponse(Sfs2X.Core.BaseEvent resData)
    {
        SFSObject receivedObj = (SFSObject)resData.Params["params"];
        string cmd = receivedObj.GetUtfString("command");

        if (receivedObj.ContainsKey("description"))
        {
            string desc = receivedObj.GetUtfString("description");

            if (!string.IsNullOrEmpty(desc))
            {
                VKNotifyController.Instance.AddNotify(desc, VKNotifyController.TypeNotify.Error);
            }

            switch (cmd)
            {
                case "startGame":
                case "startGame1":
                case "ready":
                    {
                        VKLayerController.Instance.HideLoading();
                    }
                    break;
                // A refused move reaches HandleMove with its description, and HandleMove undoes
                // the locally played move after a second.
                case "move":
                    {
                        HandleMove(receivedObj);
                    }
                    break;
                // HandleAdminChangeGameConfig only hides the loader here, because it skips its
                // update when "description" is present.
                case "adminChangeGameConfig":
                    {
                        HandleAdminChangeGameConfig(receivedObj);
                    }
                    break;
                case "getGameLog":
                    {
                        VKLayerController.Instance.HideLoading();
                    }
                    break;
                case "getLogUserEnterExit":
                    {
                        HandleRoomLog(receivedObj);
                    }
                    break;
                case "removeBanId":
                    {
                        VKLayerController.Instance.HideLoading();
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
        else
        {
            switch (cmd)
            {
                case "notify":
                    {
                        string message = receivedObj.GetUtfString("message");
                        if (!string.IsNullOrEmpty(message))
                        {
                            VKNotifyController.Instance.AddNotify(message, VKNotifyController.TypeNotify.Error);
                        }
                    }
                    break;
                // Denied, kicked and lose-kicked replies show a popup and then close the game
                // screen once it exists.
                case "joinGameAccessDenied":
                    {
                        VKLayerController.Instance.HideLoading();
                        string reason = receivedObj.GetUtfString("reason");
                        LPopup.OpenPopup("NOTIFICATION", reason, true);
                        StartWaitCloseGamePlay();
                    }
                    break;
                case "roomMasterKick":
                    {
                        LPopup.OpenPopup("BE_KICK", "50_PopupContents/GP_BEING_KICKED", true);
                        StartWaitCloseGamePlay();
                    }
                    break;
                case "loseKick":
                    {
                        LPopup.OpenPopup("BE_KICK", "50_PopupContents/GP_LOSE_KICKED", true);
                        StartWaitCloseGamePlay();
                    }
                    break;
                case "getPlayingInfo":
                    {
                        HandlePlayingInfo(receivedObj);
                    }
                    break;
                case "sendUserLeaveRoom":
                    {
                        HandleUserOutRoom(receivedObj);
                    }
                    break;
                case "UpdateRoomMaster":
                    {
                        HandleUpdateRoomMaster(receivedObj);
                    }
                    break;
                case "updateRedPlayer":
                    {
                        HandleUpdateRedPlayer(receivedObj);
                    }
                    break;
                case "ready":
                    {
                        HandleReady(receivedObj);
                    }
                    break;
                case "startGame":
                    {
                        HandleStartGame(receivedObj);
                    }
                    break;
                case "startGame1":
                    {
                        HandleStartGame1(receivedObj);
                    }
                    break;
                case "updateCurrentTurn":
                    {
                        HandleUpdateCurrentTurn(receivedObj);
                    }
                    break;
                case "move":
                    {
                        HandleMove(receivedObj);
                    }
                    break;
                case "capture":
                    {
                        HandleCapture(receivedObj);
                    }
                    break;
                case "gameOver":
                    {
                        HandleGameOver(receivedObj);
                    }
                    break;
                case "draw":
                    {
                        HandleDraw(receivedObj);
                    }
                    break;
                case "drawConfirm":
                    {
                        HandleDrawConfirm(receivedObj);
                    }
                    break;
                case "changeRedPlayer":
                    {
                        HandleChangeRedPlayer(receivedObj);
                    }
                    break;
                case "changeRedPlayerConfirm":
                    {
                        HandleChangeRedPlayerConfirm(receivedObj);
                    }
                    break;
                case "getCurrentTurn":
                    {
                        HandleCheckCurrentTurn(receivedObj);
                    }
                    break;
                case "chat":
                    {
                        HandleChat(receivedObj);
                    }
                    break;
                case "chatSpectator":
                    {
                        HandleChatSpectator(receivedObj);
                    }
                    break;
                case "getInfoChatSpectator":
                    {
                        HandleInfoChatSpectator(receivedObj);
                    }
                    break;
                case "chatLobby":
                    {
                        HandleChatLobby(receivedObj);
                    }
                    break;
                case "getInfoChat":
                    {
                        HandleInfoChatLobby(receivedObj);
                    }
                    break;
                case "chatClan":
                    {
                        HandleChatClan(receivedObj);
                    }
                    break;
                case "getInfoChatClan":
                    {
                        HandleInfoChatClan(receivedObj);
                    }
                    break;
                case "getLogUserEnterExit":
                    {
                        HandleRoomLog(receivedObj);
                    }
                    break;
                case "getGameLog":
                    {
                        HandleGameLog(receivedObj);
                    }
                    break;
                case "adminChangeGameConfig":
                    {
                        HandleAdminChangeGameConfig(receivedObj);
                    }
                    break;
                case "adminNotify":
                    {
                        HandleAdminNotify(receivedObj);
                    }
                    break;
                // Reply to SendReconnectLobby, which is sent each time the Lobby is joined.
                case "reconnectUser":
                    {
                        HandleReconnectLobby(receivedObj);
                    }
                    break;
                case "deleteClanRoom":
                    {
                        HandleDeleteClanRoom(receivedObj);
                    }
                    break;
                case "removeBanId":
                    {
                        HandleRemoveBanId(receivedObj);
                    }
                    break;
                case "pin":
                    {
                        HandlePin(receivedObj);
                    }
                    break;
                default:
                    {
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// On a successful connect the login request follows at once; on failure the popup's callback
    /// reconnects whichever button is pressed.
    /// </summary>
    public override void OnConnectionResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnConnectionResponse(evt);

        if (evt.Params.ContainsKey("success") && (bool)evt.Params["success"])
        {
            Login();
        }
        else
        {
            VKLayerController.Instance.HideLoading();
            LPopup.OpenPopup("ERROR", "50_PopupContents/SYS_CONNECTION_FAIL", (bool isOK) =>
            {
                SFSReconnect();
            });
        }
    }

    /// <summary>
    /// A player who loses the connection mid-game gets the reconnect popup, which can remember the
    /// room for a rejoin; anyone else is sent to the main menu with a plain disconnect notice.
    /// </summary>
    public override void OnConnectionLostResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnConnectionLostResponse(evt);

        if (uiGamePlay != null && !IsViewer() && gameState == GameState.PLAYING)
        {
            ShowPopupReconnect();
        }
        else
        {
            VKLayerController.Instance.HideAllLayer();
            MenuBarController.Instance.OpenTabMainMenu();
            LPopup.OpenPopup("DISCONNECT", "50_PopupContents/SYS_ERROR_DISCONNECT", (bool isOK) =>
            {
            });
        }
    }

    /// <summary>
    /// Syncs the stored gold with the money in the server's user data right after login; any
    /// exception here is swallowed.
    /// </summary>
    public override void OnLoginResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnLoginResponse(evt);

        try
        {
            if (_sfs != null && _sfs.MySelf != null)
            {
                GamePlayer temp = new GamePlayer("", _sfs.MySelf);
                DatabaseManager.Instance.UpdateUserGold(temp.info.money, false);
            }
        }
        catch { }
    }

    /// <summary>
    /// A failed login drops the connection, closes any reconnect or wait layer at once and returns
    /// to the main menu.
    /// </summary>
    public override void OnLoginErrorResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnLoginErrorResponse(evt);

        VKLayerController.Instance.HideLoading();

        SFSDisconnect();
        ClearReconnect(false);

        VKLayerController.Instance.HideAllLayer();
        MenuBarController.Instance.OpenTabMainMenu();
        LPopup.OpenPopup("SIGNIN", "50_PopupContents/SI_FAIL");
    }

    /// <summary>
    /// Joining the Lobby resets the game state and asks the server whether this user still has a
    /// room to return to; HandleReconnectLobby gets the answer. Joining any other room opens the
    /// game screen, resets per-game state through InitGame and requests the playing info that
    /// HandlePlayingInfo uses to build the board.
    /// </summary>
    public override void OnJoinRoomResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnJoinRoomResponse(evt);

        Sfs2X.Entities.Room joinedRoom = (Sfs2X.Entities.Room)evt.Params["room"];

        if (joinedRoom.Name.Equals("Lobby"))
        {
            VKLayerController.Instance.HideLoading();

            gameState = GameState.INIT;

            lastPlayerCurrentTurn = "";
            lastPlayerMove = "";

            SendReconnectLobby();
        }
        else
        {
            LChat uiChat = VKLayerController.Instance.GetLayer<LChat>();
            if (uiChat != null)
            {
                uiChat.Close();
            }

            LInviteLobby uiInvite = VKLayerController.Instance.GetLayer<LInviteLobby>();
            if (uiInvite != null)
            {
                uiInvite.Close();
            }

            // InitGame has to run before the playing-info request, so the reply finds uiGamePlay
            // set and gameState reset.
            InitGame((LGamePlay)VKLayerController.Instance.ShowLayer("LGamePlay"));
            SFSSendGetPlayingInfoRequest();
            try
            {
                // Only spectators load the spectator chat history; a failure to read MySelf is
                // ignored.
                if (_sfs.MySelf.IsSpectator)
                {
                    SendGetChatSpectator();
                }
            }
            catch { }

            uiGamePlay.UpdateViewer(joinedRoom.SpectatorCount);
        }
    }

    /// <summary>
    /// Error code 21 selects the wrong-password text. Any other failure, or a code that cannot be
    /// read, shows the room-full-or-removed text. Any reconnect layer is then closed at once.
    /// </summary>
    public override void OnJoinRoomErrorResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnJoinRoomErrorResponse(evt);

        string strNoti = "50_PopupContents/GP_ROOM_FULL_OR_REMOVED";
        if (evt.Params != null && evt.Params.Count > 0 && evt.Params.ContainsKey("errorCode"))
        {
            try
            {
                short star = (short)evt.Params["errorCode"];
                if (star == 21)
                {
                    strNoti = "50_PopupContents/GP_PASSWORD_WRONG";
                }
            }
            catch { }
        }
        LPopup.OpenPopup("NOTIFICATION", strNoti, true);

        ClearReconnect();
    }

    /// <summary>
    /// Stores search results according to lastGroupNameRoomFind. An ungrouped search replaces the
    /// full list and splits it into game and tournament lists; a grouped search replaces only its
    /// own list. The time is stamped again here, so the 10-second throttle in CheckCanFindRoom
    /// counts from the reply.
    /// </summary>
    public override void OnRoomFindResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnRoomFindResponse(evt);

        SfsRoomList resultRooms = new SfsRoomList((List<Sfs2X.Entities.Room>)evt.Params["rooms"]);

        lastFindRoom = System.DateTime.Now;

        if (string.IsNullOrEmpty(lastGroupNameRoomFind))
        {
            sfsRoomAllList = resultRooms;

            sfsRoomGameList.rooms = resultRooms.rooms.Where(a => a.room.GroupId.Equals("games")).ToList();
            sfsRoomTournamentList.rooms = resultRooms.rooms.Where(a => a.room.GroupId.Equals("tournaments")).ToList();

            sfsRoomGameList.SortListRoom();
            sfsRoomTournamentList.SortListRoomTournament();
        }
        else if (lastGroupNameRoomFind.Equals("games"))
        {
            sfsRoomGameList.rooms = resultRooms.rooms;

            sfsRoomGameList.SortListRoom();
        }
        else if (lastGroupNameRoomFind.Equals("tournaments"))
        {
            sfsRoomTournamentList.rooms = resultRooms.rooms;

            sfsRoomTournamentList.SortListRoom();
        }

        VKLayerController.Instance.HideLoading();

        if (OnFindRoomDone != null)
        {
            OnFindRoomDone();
        }
    }

    /// <summary>
    /// Handles any user, this client included, leaving a game room. When no player seats are left
    /// and the leaver was another player, a spectator of a tournament or show match stays put.
    /// Otherwise a room still in INIT closes once the screen exists, and any other state closes the
    /// screen at once. If reading the room data throws after this client chose to quit, the catch
    /// block closes the screen.
    /// </summary>
    public override void OnUserExitRoomResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnUserExitRoomResponse(evt);

        Sfs2X.Entities.Room room = (Sfs2X.Entities.Room)evt.Params["room"];
        Sfs2X.Entities.User user = (Sfs2X.Entities.User)evt.Params["user"];

        if (!room.Name.Equals("Lobby"))
        {
            try
            {
                // A PlayerList count of 0 means no player seat is filled any more.
                if (room.PlayerList.Count <= 0 && !user.IsItMe && user.IsPlayer)
                {
                    if (IsTournamentOrShowMatch() && IsViewer())
                    {
                        return;
                    }
                    else
                    {
                        if (gameState == GameState.INIT)
                        {
                            StartWaitCloseGamePlay();
                        }
                        else
                        {
                            if (uiGamePlay != null)
                            {
                                StopWaitEventMove();
                                StopWaitReconnect();

                                uiGamePlay.Close();
                                uiGamePlay = null;
                            }
                        }
                    }

                    return;
                }
                else if (user.IsItMe)
                {
                    StopWaitEventMove();
                    StopWaitReconnect();
                }
            }
            catch
            {
                if (isMeClickQuit)
                {
                    StopWaitEventMove();
                    StopWaitReconnect();

                    if (uiGamePlay != null)
                    {
                        ThisGameManager.CloseAllChat();
                        uiGamePlay.Close();
                        return;
                    }
                }
            }

            // Reached for the remaining exits, so the spectator count on screen stays current.
            if (uiGamePlay != null)
            {
                uiGamePlay.UpdateViewer(room.SpectatorCount);
            }
        }
    }

    /// <summary>
    /// When a player enters, a knock sound and a window flash alert the user. Outside a running
    /// game, a returning known player has info and avatar reloaded, and an unknown player fills an
    /// empty enemy seat on the opposite colour with the room's times. If the room master arrives
    /// and this client plays, a rank room readies automatically and other rooms show the ready or
    /// wait button.
    /// </summary>
    public override void OnUserEnterRoomResponse(Sfs2X.Core.BaseEvent evt)
    {
        base.OnUserEnterRoomResponse(evt);

        Sfs2X.Entities.Room room = (Sfs2X.Entities.Room)evt.Params["room"];
        Sfs2X.Entities.User user = (Sfs2X.Entities.User)evt.Params["user"];

        if (!room.Name.Equals("Lobby"))
        {
            Debug.Log("User: " + user.Name + " has just joined Room: " + room.Name);

            if (user.IsPlayer)
            {
                VKAudioController.Instance.PlaySound("knock_on_door");
                FlashWinTool.FlashWindow(FlashWinTool.GetProcessWnd());

                // Spectators in the waiting slot skip the seat update; players and spectators who
                // follow a player do it.
                if (!_sfs.MySelf.IsSpectator || !viewerSideId.Equals(VIEWER_WAITING_KEY))
                {
                    if (gameState != GameState.PLAYING)
                    {
                        if (playerMe != null && !string.IsNullOrEmpty(playerMe.uid) && playerMe.uid.Equals(user.Name))
                        {
                            ReloadRoomDetail();

                            playerMe.LoadInfo(user);
                            uiGamePlay.uiMe.ReloadPlayerAvatar();
                        }
                        else if (playerEnemy != null && !string.IsNullOrEmpty(playerEnemy.uid) && playerEnemy.uid.Equals(user.Name))
                        {
                            ReloadRoomDetail();

                            playerEnemy.LoadInfo(user);
                            uiGamePlay.uiEnemy.ReloadPlayerAvatar();
                        }
                        else
                        {
                            if (playerEnemy == null || string.IsNullOrEmpty(playerEnemy.uid))
                            {
                                playerEnemy = new GamePlayer(user.Name, user);
                                playerEnemy.isMaster = false;
                                playerEnemy.isRed = !playerMe.isRed;
                                playerEnemy.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                                uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
                            }
                        }
                    }
                }

                if (!IsViewer())
                {
                    if (!string.IsNullOrEmpty(masterId) && user.Name.Equals(masterId))
                    {
                        if (IsRankMatch())
                        {
                            SendReady();
                        }
                        else
                        {
                            ShowPlayerMiddleButton();
                        }
                    }
                }

                uiGamePlay.ShowButton();
            }

            uiGamePlay.UpdateViewer(room.SpectatorCount);
        }
    }

    /// <summary>
    /// Shows an incoming room invitation only when the client sits in the Lobby, no invite popup is
    /// open and the bottom layer is the lobby or community screen; friends may also invite on the
    /// extra screens listed. With the ignore-invites setting on, only friends get through. Any
    /// exception drops the invitation silently.
    /// </summary>
    public override void OnInvitationReceived(Sfs2X.Core.BaseEvent evt)
    {
        base.OnInvitationReceived(evt);

        try
        {
            if (evt.Params.ContainsKey("invitation"))
            {
                if (_sfs.LastJoinedRoom == null || !_sfs.LastJoinedRoom.Name.Equals("Lobby"))
                {
                    return;
                }

                if (VKLayerController.Instance.IsLayerExisted("LInviteLobby"))
                {
                    return;
                }

                VKLayer currentLayer = VKLayerController.Instance.GetCurrentLayer(VKLayer.Position.Bootom);
                if (currentLayer == null)
                {
                    return;
                }

                Invitation invite = (Invitation)evt.Params["invitation"];
                SfsPlayerInfo playerInfo = new SfsPlayerInfo((SFSObject)invite.Params);

                List<string> viewAllow = new List<string>() { "LLobby", "LCommunity" };

                if (DatabaseManager.Instance.IsFriend(playerInfo.userName))
                {
                    viewAllow.AddRange(new List<string>() { "LMainMenu", "LShop", "LKnowledge", "LRank", "LUserInfo", "LEvent", "LTournament" });
                }

                if (!viewAllow.Contains(currentLayer.layerKey))
                {
                    return;
                }

                if (DatabaseManager.Instance.IsIgnoreInvite() && !DatabaseManager.Instance.IsFriend(playerInfo.userName))
                {
                    return;
                }

                LInviteLobby uiInvite = (LInviteLobby)VKLayerController.Instance.ShowLayer("LInviteLobby");
                uiInvite.Init(invite, playerInfo);
            }
        }
        catch { }
    }

    public override void OnInvitationReplyError(Sfs2X.Core.BaseEvent evt)
    {
        base.OnInvitationReplyError(evt);
    }

    /// <summary>
    /// Opens the invite list with the found users, or an empty list when the reply has no "users"
    /// entry; roomGameData must already be set.
    /// </summary>
    public override void OnUserFindResult(Sfs2X.Core.BaseEvent evt)
    {
        base.OnUserFindResult(evt);

        VKLayerController.Instance.HideLoading();

        List<User> findedUsers = new List<User>();
        if (evt.Params.ContainsKey("users"))
        {
            findedUsers = (List<User>)evt.Params["users"];
        }

        LInvite uiInvite = (LInvite)VKLayerController.Instance.ShowLayer("LInvite");
        uiInvite.Init(findedUsers, roomGameData.isCoUp);
    }

    /// <summary>
    /// Adds to the server buddy list each stored friend that IsFriendAvaiable does not report.
    /// </summary>
    public override void OnBuddyListInit(Sfs2X.Core.BaseEvent evt)
    {
        base.OnBuddyListInit(evt);

        if (DatabaseManager._friends != null)
        {
            DatabaseManager._friends.ForEach(a =>
            {
                if (!IsFriendAvaiable(a.friend_id))
                {
                    AddBuddy(a.friend_id);
                }
            });
        }
    }

    /// <summary>
    /// Resets per-game flags and turn trackers for a newly opened game screen, loads the chosen
    /// board assets and clears the board; the seats stay unknown until HandlePlayingInfo runs.
    /// </summary>
    public void InitGame(LGamePlay uiGamePlay)
    {
        this.uiGamePlay = uiGamePlay;

        gameState = GameState.INIT;

        this.isMeClickQuit = false;
        this.isMeConfirm = false;

        this.recordType = null;

        this.isTracked = false;

        lastPlayerCurrentTurn = "";
        lastPlayerMove = "";

        try
        {
            this.uiGamePlay.InitChatViewer(_sfs.MySelf.IsSpectator);
        }
        catch { }

        string bScene = DatabaseManager.Instance.GetBoardUsing();

        GamePlayManager.Instance.LoadChessResource(bScene);
        GamePlayManager.Instance.ClearBattle();

        SetVKWifi(uiGamePlay.vkWifi);
    }

    /// <summary>
    /// Starts a fresh connection: clears both chat histories and the search throttle, builds the
    /// client, attaches listeners and connects with a name made of name, "_" and id from _gameInfo.
    /// </summary>
    public void ConnectServer()
    {
        lastFindRoom = System.DateTime.MinValue;

        sfsMessagesLobby = new List<SfsMessage>();
        sfsMessages = new List<SfsMessage>();

        SFSCreateServer();
        AddListener();

        SFSInit(_gameInfo.host, int.Parse(_gameInfo.port), _gameInfo.name + "_" + _gameInfo.id);
    }

    /// <summary>
    /// Logs in with the stored user id and token; the reply arrives in OnLoginResponse or
    /// OnLoginErrorResponse.
    /// </summary>
    public void Login()
    {
        VKLayerController.Instance.ShowLoading();

        DUserInfo user = DatabaseManager._user;
        SFSSendLoginRequest(user.userid, user.token, zone);
    }

    /// <summary>
    /// Throttled search: FindRoom sends a request only when more than 10 seconds have passed since
    /// the last search or reply. A skipped call keeps the current lists, hides the loader and fires
    /// OnFindRoomDone at once. Without a client it does nothing.
    /// </summary>
    public void FindRoom(string groupName = "", List<SfsRoomFillter> sfsFillters = null)
    {
        if (_sfs == null)
        {
            return;
        }

        if (CheckCanFindRoom())
        {
            lastGroupNameRoomFind = groupName;

            lastFindRoom = System.DateTime.Now;

            SFSFindGameRequest(groupName, sfsFillters);
        }
        else
        {
            VKLayerController.Instance.HideLoading();

            if (OnFindRoomDone != null)
            {
                OnFindRoomDone();
            }
        }
    }

    /// <summary>
    /// Search without the throttle; the reply still stamps lastFindRoom in OnRoomFindResponse.
    /// </summary>
    public void HardFindRoom(string groupName = "", List<SfsRoomFillter> sfsFillters = null)
    {
        if (_sfs == null)
        {
            return;
        }

        lastGroupNameRoomFind = groupName;

        SFSFindGameRequest(groupName, sfsFillters);
    }

    /// <summary>
    /// True when more than 10 seconds have passed; with the initial MinValue the difference is
    /// huge, so the first call passes.
    /// </summary>
    public bool CheckCanFindRoom()
    {
        return (System.DateTime.Now - lastFindRoom).TotalSeconds > 10;
    }

    /// <summary>
    /// Quick play for bet rooms: picks an open game room from the cached list that fits the user's
    /// gold and Elo range, restricted to roomBet when it is above 0, and joins it. With no match it
    /// creates a room named roomName plus six random characters, takes its times from the fast or
    /// slow configuration and uses betMin when roomBet is 0 or less.
    /// </summary>
    public void PlayNowBet(bool isCoUp, int roomBet, bool isCoNhanh, int betMin, int eloMin, int eloMax, string roomName = "")
    {
        List<SfsRoom> findRooms = sfsRoomGameList.FindBetRooms(isCoUp, (int)DatabaseManager._user.gold_money, isCoNhanh, eloMin, eloMax);
        if (roomBet > 0)
        {
            findRooms = findRooms.FindAll(a => a.sfsRoomDetail.roomBet == roomBet).ToList();
        }

        int roomId = -1;
        if (findRooms != null && findRooms.Count > 0)
        {
            roomId = GetRoomMatching(findRooms, isCoUp);
        }

        if (roomId < 0)
        {
            SGameConfig gameConfig = DatabaseManager._gameConfig;

            int gameTime = isCoNhanh ? gameConfig.coNhanhGameTime : gameConfig.coChamGameTime;
            int timeTurn = isCoNhanh ? gameConfig.coNhanhTurnTime : gameConfig.coChamTurnTime;
            int addTime = isCoNhanh ? gameConfig.coNhanhAddTime : gameConfig.coChamAddTime;
            CreateRoom(new SfsRoomConfig()
            {
                roomName = roomName + VKCommon.RandomString(6),
                isCoUp = isCoUp,
                roomBet = roomBet <= 0 ? betMin : roomBet,
                gameTime = gameTime,
                turnTime = timeTurn,
                addTime = addTime,
                isRankMatch = isCoUp
            });
        }
        else
        {
            SFSJoinRoomRequest(roomId);
        }
    }

    /// <summary>
    /// Quick play for rank rooms. If the last rank opponent was met within the last hour, rooms
    /// holding that player are dropped; after an hour the tracking resets instead. Without a match
    /// a new "ranks" room is created whose times come from the rank config for the user's current
    /// Elo and whose bet is the rank minimum.
    /// </summary>
    public void PlayNowRank(bool isCoUp, int eloMin, int eloMax)
    {
        List<SfsRoom> findRooms = sfsRoomAllList.FindRankRooms(isCoUp, eloMin, eloMax);
        int roomId = -1;
        if (findRooms != null && findRooms.Count > 0)
        {
            if (!string.IsNullOrEmpty(_lastRankEnemyId))
            {
                if ((System.DateTime.Now - _lastRankTime).TotalSeconds > 3600)
                {
                    _lastRankEnemyId = "";
                    _lastRankMatchCount = 0;
                }
                else
                {
                    findRooms.RemoveAll(x => x.sfsRoomDetail.IsHavePlayer(_lastRankEnemyId));
                }
            }

            roomId = GetRoomMatching(findRooms, isCoUp);
        }

        if (roomId < 0)
        {
            int currentElo = isCoUp ? DatabaseManager._user.elo_up : DatabaseManager._user.elo;
            SGameZoneConfig eloConfig = DatabaseManager._gameConfig.GetRankConfig(currentElo);
            CreateRoom(new SfsRoomConfig()
            {
                roomName = VKCommon.RandomString(6),
                isCoUp = isCoUp,
                roomBet = DatabaseManager._gameConfig.rank.goldMin,
                gameTime = eloConfig.gameTime,
                turnTime = eloConfig.turnTime,
                addTime = eloConfig.addTime,
                addEndGameTime = eloConfig.endGameTime,
                isRankMatch = true
            }, "ranks", "");
        }
        else
        {
            SFSJoinRoomRequest(roomId);
        }
    }

    /// <summary>
    /// Picks a room id whose player Elo is close to the user's. Each candidate is refreshed from
    /// the live room and skipped if gone or full; the rest split into rooms whose player Elo is at
    /// or above the user's (listLess) and below it (listGreater). Returns -1 when none remain.
    /// </summary>
    private int GetRoomMatching(List<SfsRoom> findRooms, bool isCoUp)
    {
        // Sorted by CompareToOnlyElo; the index walks below depend on this order.
        findRooms.Sort((c1, c2) => c1.CompareToOnlyElo(c2));

        int elo = isCoUp ? DatabaseManager._user.elo_up : DatabaseManager._user.elo;

        int result = 0;
        List<SfsRoomSub> listLess = new List<SfsRoomSub>();
        List<SfsRoomSub> listGreater = new List<SfsRoomSub>();

        for (int i = 0; i < findRooms.Count; i++)
        {
            Sfs2X.Entities.Room r = Instance.GetRoomById(findRooms[i].room.Id);
            if (r != null)
            {
                findRooms[i].Reload(r);

                if (!findRooms[i].sfsRoomDetail.IsFull())
                {
                    SfsRoomSub roomSub = new SfsRoomSub()
                    {
                        roomId = findRooms[i].room.Id,
                        elo = findRooms[i].sfsRoomDetail.GetPlayerElo(isCoUp)
                    };

                    if (roomSub.elo >= elo)
                    {
                        listLess.Add(roomSub);
                    }
                    else
                    {
                        listGreater.Add(roomSub);
                    }
                }
            }
        }

        if (listLess.Count <= 0 && listGreater.Count <= 0)
        {
            return -1;
        }

        // When both lists have entries, the side with the larger gap is avoided: random 90 forces
        // listGreater, 10 forces listLess, and otherwise a draw below 70 picks listLess. Example:
        // Elo 1500, last listLess entry 1550 (gap 50) and first listGreater entry 1490 (gap 10)
        // give random 90, so a lower-Elo room is chosen. Equal gaps keep the random draw.
        int random = UnityEngine.Random.Range(0, 100);
        if (listLess.Count > 0 && listGreater.Count > 0)
        {
            int diffLess = listLess[listLess.Count - 1].elo - elo;
            int diffGreater = elo - listGreater[0].elo;
            if (diffLess > 30 && diffGreater <= 30)
            {
                random = 90;
            }
            else if (diffLess <= 30 && diffGreater > 30)
            {
                random = 10;
            }
            else if (diffLess > diffGreater)
            {
                random = 90;
            }
            else if (diffLess < diffGreater)
            {
                random = 10;
            }
        }

        // Walking back from the end, start moves down over entries within 30 above the user's Elo
        // and stops at the first farther one; the pick is random in [start, Count). Example: Elo
        // 1500 with listLess Elos 1540, 1520, 1510 gives start 1, so index 1 or 2 is picked. If
        // the last entry is already more than 30 away, start stays at the last index.
        if (listLess.Count > 0)
        {
            if (listGreater.Count <= 0 || random < 70)
            {
                int start = listLess.Count - 1;
                for (int i = listLess.Count - 1; i >= 0; i--)
                {
                    if (listLess[i].elo - elo > 30)
                    {
                        break;
                    }
                    else
                    {
                        start = i;
                    }
                }

                random = UnityEngine.Random.Range(start, listLess.Count);
                result = listLess[random].roomId;
            }
            else
            {
                // Walking forward, end grows over entries within 30 below the user's Elo; the pick
                // is random in [0, end). end starts at 1, so index 0 is used when even the first
                // entry is farther away.
                int end = 1;
                for (int i = 0; i < listGreater.Count; i++)
                {
                    if (elo - listGreater[i].elo > 30)
                    {
                        break;
                    }
                    else
                    {
                        end = i + 1;
                    }
                }

                random = UnityEngine.Random.Range(0, end);
                result = listGreater[random].roomId;
            }
        }
        else
        {
            // Same forward walk, used when only lower-Elo rooms exist.
            int end = 1;
            for (int i = 0; i < listGreater.Count; i++)
            {
                if (elo - listGreater[i].elo > 30)
                {
                    break;
                }
                else
                {
                    end = i + 1;
                }
            }

            random = UnityEngine.Random.Range(0, end);
            result = listGreater[random].roomId;
        }

        return result;
    }

    /// <summary>
    /// Wraps JoinRoomAction and turns its failure codes into popups; a gold shortfall offers the
    /// shop. WRONG_PASSWORD and LAST_ROOM_MISING show nothing here; for the first, JoinRoomAction
    /// has already opened the password dialog.
    /// </summary>
    public void JoinRoomGame(int roomId, string password = "", bool asSpectator = false, bool ignoreInputPass = false)
    {
        JoinRoomStatus successCode = JoinRoomAction(roomId, password, asSpectator, ignoreInputPass);
        if (successCode == JoinRoomStatus.ROOM_MISING)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
        }
        else if (successCode == JoinRoomStatus.LAG)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
        }
        else if (successCode == JoinRoomStatus.NOT_ENOUGH_MONEY)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", (bool isOk) =>
            {
                if (isOk)
                {
                    MenuBarController.Instance.OpenTabShop();
                }
            }, false);
        }
    }

    /// <summary>
    /// Checks and sends a room join, returning a status code when it refuses. The client must be in
    /// the Lobby, the room must be in the local room list and the ping must be under 1000. A
    /// protected room without a password opens the password dialog unless ignoreInputPass is set. A
    /// room with two or more users is joined as spectator; otherwise the seat choice depends on
    /// room type, the user's Elo and gold.
    /// </summary>
    public JoinRoomStatus JoinRoomAction(int roomId, string password = "", bool asSpectator = false, bool ignoreInputPass = false, int myElo = -99)
    {
        if (_sfs.LastJoinedRoom == null || string.IsNullOrEmpty(_sfs.LastJoinedRoom.Name) || !_sfs.LastJoinedRoom.Name.Equals("Lobby"))
        {
            return JoinRoomStatus.LAST_ROOM_MISING;
        }

        Sfs2X.Entities.Room findRoom = GetRoomById(roomId);
        if (findRoom == null)
        {
            return JoinRoomStatus.ROOM_MISING;
        }

        if (ping >= 1000)
        {
            return JoinRoomStatus.LAG;
        }

        if (findRoom.IsPasswordProtected)
        {
            if (string.IsNullOrEmpty(password))
            {
                if (!ignoreInputPass)
                {
                    ClearReconnect(false);

                    LLobbyPopup uiLobbyPopup = (LLobbyPopup)VKLayerController.Instance.ShowLayer("LLobbyPopup");
                    uiLobbyPopup.InitJoinRoom(null, asSpectator, roomId);
                    return JoinRoomStatus.WRONG_PASSWORD;
                }
                else
                {
                    password = "";
                }
            }
        }
        else
        {
            password = "";
        }

        // Two or more users: the join request gets true as its third argument, as in the spectator
        // branch.
        if (findRoom.UserCount >= 2)
        {
            SFSJoinRoomRequest(findRoom.Id, password, true);
        }
        else
        {
            // Defense and show-match rooms with a free seat override a spectator request when
            // myElo reaches minElo; for defense rooms the bet must also fit the user's gold. With
            // the default myElo of -99 these overrides apply only to rooms whose minElo is -99 or
            // lower.
            SfsRoom tempSfsRoom = new SfsRoom(findRoom);
            if (tempSfsRoom.sfsRoomDetail.isDefense && myElo >= tempSfsRoom.sfsRoomDetail.minElo && !tempSfsRoom.sfsRoomDetail.IsFull() && tempSfsRoom.sfsRoomDetail.roomBet <= DatabaseManager._user.gold_money)
            {
                asSpectator = false;
            }

            if (tempSfsRoom.sfsRoomDetail.isShowMatch && myElo >= tempSfsRoom.sfsRoomDetail.minElo && !tempSfsRoom.sfsRoomDetail.IsFull())
            {
                asSpectator = false;
            }

            // A spectator request is honoured only when the user is not already a listed player of
            // the room.
            if (asSpectator && !tempSfsRoom.sfsRoomDetail.IsHavePlayer(DatabaseManager._user.userid))
            {
                SFSJoinRoomRequest(findRoom.Id, password, true);
            }
            else
            {
                // Tournament rooms skip the gold check; other rooms need gold at least equal to
                // the bet. AllowJoinRoom then decides between a player join and a spectator join,
                // and SUCCESS is returned in both cases.
                if (!tempSfsRoom.sfsRoomDetail.isTournament && tempSfsRoom.sfsRoomDetail.roomBet > DatabaseManager._user.gold_money)
                {
                    return JoinRoomStatus.NOT_ENOUGH_MONEY;
                }

                if (tempSfsRoom.sfsRoomDetail.AllowJoinRoom(DatabaseManager._user.userid))
                {
                    SFSJoinRoomRequest(findRoom.Id, password, false);
                }
                else
                {
                    SFSJoinRoomRequest(findRoom.Id, password, true);
                }
            }
        }

        return JoinRoomStatus.SUCCESS;
    }

    /// <summary>
    /// Creates a room whose config is serialised into a public, non-persistent "roomDetails"
    /// variable, with the chess room extension attached; the client then receives the room join
    /// like any other.
    /// </summary>
    public void CreateRoom(SfsRoomConfig sfsRoomConfig, string groupName = "games", string roomPass = "")
    {
        SFSRoomVariable sfsRoomData = new SFSRoomVariable("roomDetails", sfsRoomConfig.GetSfsObject());
        sfsRoomData.IsPrivate = false;
        sfsRoomData.IsPersistent = false;

        SFSSendCreateGameRoomRequest(sfsRoomData, sfsRoomConfig.roomName, groupName, "ChineseChessExtension", "sfs2x.extensions.chinesechess.ChineseChessExtension", roomPass);
    }

    /// <summary>
    /// Lets a spectator switch to following the other player. It is refused with a notice while
    /// IEWaitGetEventMove is running. The seats' times, countdown values and colours are captured
    /// first so they can be handed to the swapped seats.
    /// </summary>
    public void ChangeViewerSide()
    {
        if (ieWaitEventMove != null)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_WAIT_CHANGE_VIEW", VKNotifyController.TypeNotify.Normal);
            return;
        }

        ReloadRoomDetail();

        float oldTurnTime, oldGameTime, newTurnTime, newGameTime;
        oldTurnTime = playerMe.turnTime;
        oldGameTime = playerMe.gameTime;
        newTurnTime = playerEnemy.turnTime;
        newGameTime = playerEnemy.gameTime;

        float[] meTimes = uiGamePlay.uiMe.GetTimes();
        float[] enemyTimes = uiGamePlay.uiEnemy.GetTimes();

        Color meFadeColor = uiGamePlay.uiMe.totalCountDown.txtCountDown.color;
        Color enemyFadeColor = uiGamePlay.uiEnemy.totalCountDown.txtCountDown.color;

        // Finds the listed player whose id differs from the followed one; from the waiting slot
        // that is player1 when present.
        SfsPlayerInfo userShouldView = GetRoomDetailPlayerById(viewerSideId, true);

        int countUser = CountRoomDetailPlayer();

        if (userShouldView != null)
        {
            viewerSideId = userShouldView.userName;

            // The newly followed player takes the enemy seat's times, and the previously followed
            // player takes playerMe's old times, so each person keeps their own clock.
            playerMe = new GamePlayer(userShouldView);
            playerMe.isMaster = false;
            playerMe.isRed = userShouldView.userName.Equals(playerRed);
            playerMe.UpdateTime(newTurnTime, newGameTime);
            uiGamePlay.uiMe.ClearTime();
            uiGamePlay.uiMe.InitPlayer(playerMe);

            if (countUser > 1)
            {
                // viewerSideId was just reassigned, so this lookup returns the previously followed
                // player.
                SfsPlayerInfo user = GetRoomDetailPlayerById(viewerSideId, true);

                playerEnemy = new GamePlayer(user);
                playerEnemy.isMaster = false;
                playerEnemy.isRed = !playerMe.isRed;
                playerEnemy.UpdateTime(oldTurnTime, oldGameTime);
                uiGamePlay.uiEnemy.ClearTime();
                uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
            }
            else
            {
                playerEnemy = new GamePlayer("");
                playerEnemy.isMaster = false;
                playerEnemy.isRed = !playerMe.isRed;
                uiGamePlay.uiEnemy.ClearUI();
            }

            // During play the turn flag is recomputed for the new seat and the running countdown
            // values are swapped between the two panels, skipping a panel that shows its invite
            // button.
            if (gameState == GameState.PLAYING)
            {
                GamePlayManager.Instance.SetMyTurn(viewerSideId.Equals(lastPlayerCurrentTurn));

                if (!uiGamePlay.uiMe.goBtInvite.activeSelf)
                {
                    uiGamePlay.uiMe.ReloadTimeCountDown(enemyTimes, enemyFadeColor, GamePlayManager.isMyTurn);
                }
                if (!uiGamePlay.uiEnemy.goBtInvite.activeSelf)
                {
                    uiGamePlay.uiEnemy.ReloadTimeCountDown(meTimes, meFadeColor, !GamePlayManager.isMyTurn);
                }
            }
        }
        else
        {
            // No other player to follow: the spectator moves to the waiting slot on the opposite
            // colour with an empty seat, and the remaining player, if any, becomes the enemy.
            viewerSideId = VIEWER_WAITING_KEY;
            bool side = !playerMe.isRed;

            playerMe = new GamePlayer("");
            playerMe.isMaster = false;
            playerMe.isRed = side;
            playerMe.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
            uiGamePlay.uiMe.ClearUI();

            SfsPlayerInfo otherPlayer = GetRoomDetailPlayerById(viewerSideId, true);

            if (otherPlayer != null)
            {
                playerEnemy = new GamePlayer(otherPlayer);
                playerEnemy.isMaster = false;
                playerEnemy.isRed = !playerMe.isRed;
                playerEnemy.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
            }
            else
            {
                playerEnemy = new GamePlayer("");
                playerEnemy.isMaster = false;
                playerEnemy.isRed = !playerMe.isRed;
                uiGamePlay.uiEnemy.ClearUI();
            }
        }

        // The board is rebuilt from the new seat's point of view, using the current game detail
        // for the followed player.
        SfsGameDetail sfsGameDetail = GamePlayManager.Instance.GetSfsGameDetail(playerMe.uid);

        GamePlayManager.Instance.ClearBattle();
        GamePlayManager.Instance.InitBattle(roomGameData.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA, playerMe.isRed ? ChessPlayer.RED : ChessPlayer.BLACK);
        GamePlayManager.Instance.ConfigBoardLoad(sfsGameDetail, playerMe.uid);

        uiGamePlay.UpdateScore(roomGameData);
    }

    /// <summary>
    /// Appends a room chat line and drops the oldest once the list exceeds 100, so the 101st
    /// message removes index 0. An open chat layer receives the line directly; otherwise a notice
    /// dot is shown for messages from other users.
    /// </summary>
    private void AddSfsMessage(SfsMessage sfsMsg)
    {
        if (sfsMsg != null)
        {
            sfsMessages.Add(sfsMsg);

            if (sfsMessages.Count > 100)
            {
                sfsMessages.RemoveAt(0);
            }

            LChat uiChat = VKLayerController.Instance.GetLayer<LChat>();
            if (uiChat != null)
            {
                uiChat.AddMessage(sfsMsg, true);
            }
            else
            {
                if (uiGamePlay != null && !sfsMsg.userId.Equals(DatabaseManager._user.userid))
                {
                    uiGamePlay.ShowChatNotify();
                }
            }
        }
    }

    /// <summary>
    /// Same cap of 100 for lobby chat; with no chat layer open, the lobby shows a notice and, if
    /// the bubble setting is on, a chat bubble for messages from others.
    /// </summary>
    private void AddSfsMessageLobby(SfsMessage sfsMsg)
    {
        if (sfsMsg != null)
        {
            sfsMessagesLobby.Add(sfsMsg);

            if (sfsMessagesLobby.Count > 100)
            {
                sfsMessagesLobby.RemoveAt(0);
            }

            LChat uiChat = VKLayerController.Instance.GetLayer<LChat>();

            LLobby uiLobby = VKLayerController.Instance.GetLayer<LLobby>();

            if (uiChat != null)
            {
                uiChat.AddMessage(sfsMsg, true);
            }
            else if (uiLobby != null && !sfsMsg.userId.Equals(DatabaseManager._user.userid))
            {
                uiLobby.ShowChatNotify();

                if (DatabaseManager._setting.bubbleOn)
                {
                    uiLobby.AddBubble(sfsMsg);
                }
            }
        }
    }

    /// <summary>
    /// Leaves the game-over state. If the user quit (isQuit and isMeClickQuit), the screen closes.
    /// Otherwise a player who has reached the rank-match limit against the same opponent leaves to
    /// find another rank match. Everyone else gets a fresh board in WAITING, reset clocks for
    /// occupied seats and the ready/start flow again, with rank rooms readying automatically once
    /// full.
    /// </summary>
    public void ClearAfterGameOver()
    {
        if (isQuit && isMeClickQuit)
        {
            StopWaitEventMove();
            StopWaitReconnect();

            if (uiGamePlay != null)
            {
                ThisGameManager.CloseAllChat();
                uiGamePlay.Close();
            }
        }
        else
        {
            if (GamePlayManager.Instance == null)
            {
                return;
            }

            if (!IsViewer() && IsRankMatch() && _lastRankMatchCount >= DatabaseManager._gameConfig.maxRankMatch)
            {
                // An empty enemy seat counts as the same opponent here, so the user also leaves
                // for a new search.
                if (playerEnemy == null || string.IsNullOrEmpty(playerEnemy.uid) || playerEnemy.uid.Equals(_lastRankEnemyId))
                {
                    Instance.ShowWaitJoinRoom("find_ranking");
                    return;
                }
            }

            gameState = GameState.WAITING;

            GamePlayManager.Instance.ClearBattle();
            GamePlayManager.Instance.InitBattle(roomGameData.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA, playerMe.isRed ? ChessPlayer.RED : ChessPlayer.BLACK);
            uiGamePlay.uiMe.ClearGameOver();
            uiGamePlay.uiEnemy.ClearGameOver();

            uiGamePlay.uiMe.ClearTime();
            uiGamePlay.uiEnemy.ClearTime();

            uiGamePlay.ClearUI();

            if (!uiGamePlay.uiMe.goBtInvite.activeSelf)
            {
                playerMe.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                uiGamePlay.uiMe.InitPlayer(playerMe);
            }

            if (!uiGamePlay.uiEnemy.goBtInvite.activeSelf)
            {
                playerEnemy.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
            }

            if (!IsViewer())
            {
                if (IsRankMatch())
                {
                    if (IsPlayerFull())
                    {
                        if (!isEnemyReady)
                        {
                            SendReady();
                        }
                    }
                    else
                    {
                        uiGamePlay.ShowFindingMatch();
                    }
                }
                else
                {
                    ShowPlayerMiddleButton();
                }
            }

            uiGamePlay.ShowButton();
        }
    }

    /// <summary>
    /// Closes the reconnect or wait layer at once, or after one second via LeanTween; the delayed
    /// close checks the field again in case it was already closed.
    /// </summary>
    public void ClearReconnect(bool allowDelay = false)
    {
        if (uiReconnect != null)
        {
            if (allowDelay)
            {
                LeanTween.delayedCall(gameObject, 1f, () =>
                {
                    if (uiReconnect != null)
                    {
                        uiReconnect.Close();
                        uiReconnect = null;
                    }
                });
            }
            else
            {
                uiReconnect.Close();
                uiReconnect = null;
            }
        }
    }

    /// <summary>
    /// In WAITING the room master sees the waiting panel and the other player the ready button;
    /// other states leave the panel unchanged.
    /// </summary>
    private void ShowPlayerMiddleButton()
    {
        if (gameState == GameState.WAITING)
        {
            if (playerMe.isMaster)
            {
                uiGamePlay.ShowWaiting();
            }
            else
            {
                uiGamePlay.ShowReady();
            }
        }
    }

    /// <summary>
    /// Rebuilds roomGameData from the joined room's "roomDetails" variable; on any exception the
    /// previous value is kept.
    /// </summary>
    private void ReloadRoomDetail()
    {
        try
        {
            RoomVariable roomData = _sfs.LastJoinedRoom.GetVariable("roomDetails");
            roomGameData = new SfsRoomDetail((SFSObject)roomData.GetSFSObjectValue(), _sfs.LastJoinedRoom.Id);
        }
        catch { }
    }

    /// <summary>
    /// Starts a resync of a running game: stops the move check, remembers which player a spectator
    /// follows and asks for the playing info, which HandlePlayingInfo applies while recordType is
    /// set.
    /// </summary>
    public void PrepareCloseRecordAndReopenRoom(string viewerNow)
    {
        if (uiGamePlay != null)
        {
            StopWaitEventMove();
            recordViewer = viewerNow;
            SFSSendGetPlayingInfoRequest();
        }
    }

    /// <summary>
    /// Clears the screen, both panels and the board before HandlePlayingInfo rebuilds them during a
    /// resync.
    /// </summary>
    public void CloseRecordAndReopenRoom()
    {
        if (uiGamePlay != null)
        {
            uiGamePlay.ShowScore(false);

            uiGamePlay.ClearUI();
            uiGamePlay.uiMe.ClearUI();
            uiGamePlay.uiEnemy.ClearUI();
            uiGamePlay.goMenu.SetActive(false);
            uiGamePlay.goChatNotify.SetActive(false);

            isMeClickQuit = false;
            isMeConfirm = false;

            lastPlayerCurrentTurn = "";
            lastPlayerMove = "";

            GamePlayManager.Instance.ClearBattle();
        }
    }

    /// <summary>
    /// Sends startGame when this client is master, the room is full and the other player has
    /// readied; isEnemyReady is cleared first, so a second call cannot start twice.
    /// </summary>
    public void AutoStartGame()
    {
        if (playerMe.isMaster && IsPlayerFull() && isEnemyReady)
        {
            isEnemyReady = false;

            SendStart();
        }
    }

    public bool IsAdmin()
    {
        return !string.IsNullOrEmpty(role) && (role.Equals("admin") || role.Equals("clanMaster"));
    }

    /// <summary>
    /// Any non-empty viewerSideId, VIEWER_WAITING_KEY included, marks a spectator;
    /// HandlePlayingInfo sets it to "" for players.
    /// </summary>
    public bool IsViewer()
    {
        return !string.IsNullOrEmpty(viewerSideId);
    }

    public bool IsViewerAndShowGameOver()
    {
        return IsViewer() && uiGamePlay != null && uiGamePlay.IsShowGameOver();
    }

    public bool IsShowGameOver()
    {
        return uiGamePlay != null && uiGamePlay.IsShowGameOver();
    }

    /// <summary>
    /// These flag readers use the current roomGameData without reloading it, so they need it to be
    /// set.
    /// </summary>
    public bool IsTournamentOrShowMatch()
    {
        return roomGameData.isTournament || roomGameData.isShowMatch;
    }

    public bool IsShowMatch()
    {
        return roomGameData.isShowMatch;
    }

    public bool IsTournament()
    {
        return roomGameData.isTournament;
    }

    public bool IsDefense()
    {
        return roomGameData.isDefense;
    }

    public bool IsTournamentShowMatchOrRank()
    {
        return IsRankMatch() || IsTournamentOrShowMatch();
    }

    /// <summary>
    /// True when the cached roomGroupId or the joined room's GroupId is "ranks".
    /// </summary>
    public bool IsRankMatch()
    {
        if (!string.IsNullOrEmpty(roomGroupId) && roomGroupId.Equals("ranks"))
        {
            return true;
        }

        if (_sfs.LastJoinedRoom != null && !string.IsNullOrEmpty(_sfs.LastJoinedRoom.GroupId) && _sfs.LastJoinedRoom.GroupId.Equals("ranks"))
        {
            return true;
        }

        return false;
    }

    public bool IsClanMatch()
    {
        return roomGameData.isClan;
    }

    /// <summary>
    /// A bet of 1000 or more counts as a gold match.
    /// </summary>
    public bool IsGoldMatch()
    {
        return roomGameData.roomBet >= 1000;
    }

    /// <summary>
    /// Refreshes roomGameData from the room variable before checking, so the answer reflects the
    /// latest server data.
    /// </summary>
    public bool IsPlayerFull()
    {
        ReloadRoomDetail();

        return roomGameData.IsFullReal();
    }

    public bool IsGameRunning()
    {
        return gameState == GameState.PLAYING;
    }

    public bool IsBanId(string id)
    {
        ReloadRoomDetail();

        return roomGameData.IsBanId(id);
    }

    /// <summary>
    /// Compares the room's minimum Elo with the user's Elo for the room's game type.
    /// </summary>
    public bool IsMinEloOk()
    {
        int elo = roomGameData.isCoUp ? DatabaseManager._user.elo_up : DatabaseManager._user.elo;
        return roomGameData.minElo <= elo;
    }

    public bool IsRemoveBanId(string id)
    {
        ReloadRoomDetail();

        return roomGameData.IsRemoveBanId(id);
    }

    /// <summary>
    /// Returns the room's overtime value, or 0 before room data exists.
    /// </summary>
    public int GetGameCountDown()
    {
        if (roomGameData == null)
        {
            return 0;
        }

        return roomGameData.overTime;
    }

    public string GetPinMessage()
    {
        ReloadRoomDetail();

        return roomGameData.pinMessage;
    }

    /// <summary>
    /// Returns the room-detail seat whose name matches id, or with isDifferent the first seat whose
    /// name does not match (player1 is checked first). Returns null when nothing fits or there is
    /// no room data.
    /// </summary>
    public SfsPlayerInfo GetRoomDetailPlayerById(string id, bool isDifferent = false)
    {
        if (roomGameData != null)
        {
            if (isDifferent)
            {
                if (roomGameData.player1 != null && !roomGameData.player1.userName.Equals(id))
                {
                    return roomGameData.player1;
                }
                else if (roomGameData.player2 != null && !roomGameData.player2.userName.Equals(id))
                {
                    return roomGameData.player2;
                }
            }
            else
            {
                if (roomGameData.player1 != null && roomGameData.player1.userName.Equals(id))
                {
                    return roomGameData.player1;
                }
                else if (roomGameData.player2 != null && roomGameData.player2.userName.Equals(id))
                {
                    return roomGameData.player2;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Counts seats with a non-empty user name, giving 0, 1 or 2.
    /// </summary>
    public int CountRoomDetailPlayer()
    {
        int count = 0;

        if (roomGameData != null)
        {
            if (roomGameData.player1 != null && !string.IsNullOrEmpty(roomGameData.player1.userName))
            {
                count += 1;
            }

            if (roomGameData.player2 != null && !string.IsNullOrEmpty(roomGameData.player2.userName))
            {
                count += 1;
            }
        }

        return count;
    }

    /// <summary>
    /// Lookups over the cached tournament list, so they see only what the last search returned.
    /// </summary>
    public SfsRoom GetTournamentRoomByIdAndPlayer(int tournamentID, string playerId)
    {
        if (sfsRoomTournamentList != null && sfsRoomTournamentList.rooms != null)
        {
            return sfsRoomTournamentList.rooms.FirstOrDefault(a => a.sfsRoomDetail != null && a.sfsRoomDetail.tournamentId == tournamentID && a.sfsRoomDetail.IsHavePlayer(playerId));
        }

        return null;
    }

    public SfsRoom GetTournamentRoomByIdAndPlayer(int tournamentID, string playerId1, string playerId2)
    {
        if (sfsRoomTournamentList != null && sfsRoomTournamentList.rooms != null)
        {
            return sfsRoomTournamentList.rooms.FirstOrDefault(a => a.sfsRoomDetail != null && a.sfsRoomDetail.tournamentId == tournamentID && a.sfsRoomDetail.IsHavePlayer(playerId1) && a.sfsRoomDetail.IsHavePlayer(playerId2));
        }

        return null;
    }

    public SfsRoom GetTournamentRoomHasPlayer(string playerId)
    {
        if (sfsRoomTournamentList != null && sfsRoomTournamentList.rooms != null)
        {
            return sfsRoomTournamentList.rooms.FirstOrDefault(a => a.sfsRoomDetail != null && a.sfsRoomDetail.IsHavePlayer(playerId));
        }

        return null;
    }

    /// <summary>
    /// Returns -1 when no tournament list exists, 0 when no room has the player and 1 when one
    /// does.
    /// </summary>
    public int CheckTournamentRoomHasPlayer(string playerId)
    {
        if (sfsRoomTournamentList != null && sfsRoomTournamentList.rooms != null)
        {
            if (sfsRoomTournamentList.rooms.FirstOrDefault(a => a.sfsRoomDetail != null && a.sfsRoomDetail.IsHavePlayer(playerId)) == null)
                return 0;
            else
                return 1;
        }
        return -1;
    }

    /// <summary>
    /// First cached game room that is a defense or show-match room, or null.
    /// </summary>
    public SfsRoom GetShowMatchRoom()
    {
        if (sfsRoomGameList != null && sfsRoomGameList.rooms != null)
        {
            return sfsRoomGameList.rooms.FirstOrDefault(x => x.sfsRoomDetail.isDefense || x.sfsRoomDetail.isShowMatch);
        }

        return null;
    }

    /// <summary>
    /// Asks the zone extension whether this user has a room to return to; the answer arrives as
    /// reconnectUser.
    /// </summary>
    public void SendReconnectLobby()
    {
        SFSSendZoneExtensionDefaultRequest("reconnectUser");
    }

    public void SendReady()
    {
        SFSSendRoomExtensionRequest("ready");
    }

    public void SendStart()
    {
        SFSSendRoomExtensionRequest("startGame");
    }

    /// <summary>
    /// Sends the starting piece layout. currentTurn is the uid of the seat that owns the given
    /// colour: playerMe when it matches, otherwise playerEnemy. The other player receives the
    /// layout as startGame1.
    /// </summary>
    public void SendConfigBoardStart(ChessPlayer player, List<SfsPiece> pieces)
    {
        string me = playerMe.uid;
        if ((playerMe.isRed && player == ChessPlayer.RED) || (!playerMe.isRed && player == ChessPlayer.BLACK))
        {
        }
        else
        {
            me = playerEnemy.uid;
        }

        SFSArray listp = new SFSArray();
        pieces.ForEach(a => { listp.AddSFSObject(a.GetSFSObject()); });

        SFSObject es = new SFSObject();
        es.PutUtfString("currentTurn", me);
        es.PutSFSArray("pieces", listp);

        SFSSendRoomExtensionRequest("startGame1", es);
    }

    /// <summary>
    /// Sends a move in board coordinates under the local user's id; the server echoes it back as a
    /// move event for HandleMove.
    /// </summary>
    public void SendMove(int fromCol, int fromRow, int toCol, int toRow)
    {
        SFSObject es = new SFSObject();
        es.PutUtfString("userName", playerMe.uid);
        es.PutInt("fromCol", fromCol);
        es.PutInt("fromRow", fromRow);
        es.PutInt("toCol", toCol);
        es.PutInt("toRow", toRow);

        SFSSendRoomExtensionRequest("move", es);
    }

    public void SendSurrender()
    {
        SFSSendRoomExtensionRequest("surrender");
    }

    /// <summary>
    /// Draw and red-swap requests clear isMeConfirm and their confirmations set it, so the later
    /// confirm reply shows a rejection notice only to the requester.
    /// </summary>
    public void SendDraw()
    {
        isMeConfirm = false;

        SFSSendRoomExtensionRequest("draw");
    }

    public void SendDrawConfirm(bool confirm)
    {
        SFSObject es = new SFSObject();
        es.PutBool("confirm", confirm);

        isMeConfirm = true;

        SFSSendRoomExtensionRequest("drawConfirm", es);
    }

    public void SendChangeRedPlayer()
    {
        isMeConfirm = false;

        SFSSendRoomExtensionRequest("changeRedPlayer");
    }

    public void SendChangeRedPlayerConfirm(bool confirm)
    {
        SFSObject es = new SFSObject();
        es.PutBool("confirm", confirm);

        isMeConfirm = true;

        SFSSendRoomExtensionRequest("changeRedPlayerConfirm", es);
    }

    public void SendCheckCurrentTurn()
    {
        SFSSendRoomExtensionRequest("getCurrentTurn");
    }

    /// <summary>
    /// Marks the quit as the user's own, leaves the room and closes the screen; during play the
    /// close waits up to 1.5 seconds for the game-over event so the result can be shown.
    /// </summary>
    public void SendQuitGame()
    {
        isMeClickQuit = true;

        SendLeaveRoom();
        StartWaitCloseGamePlay(gameState == GameState.PLAYING);
    }

    public void SendLeaveRoom()
    {
        SFSSendLeaveRoomRequest(_sfs.LastJoinedRoom);
    }

    /// <summary>
    /// Sends room chat with the text passed through ReplaceBadMessage and the sender's name, id and
    /// VIP level. A role adds colorId 3 for "admin", 4 for "clanMaster" and 0 for any other role.
    /// Admins post to both the spectator and the player channel; spectators use only the spectator
    /// channel and players only the player channel.
    /// </summary>
    public void SendChat(string msg)
    {
        SFSObject es = new SFSObject();

        es.PutUtfString("message", VKCommon.ReplaceBadMessage(msg));
        es.PutUtfString("displayName", DatabaseManager._user.display_name);
        es.PutUtfString("userId", DatabaseManager._user.userid);
        es.PutInt("vipLevel", DatabaseManager.Instance.GetVipLevel());

        if (!string.IsNullOrEmpty(role))
        {
            es.PutInt("colorId", role.Equals("admin") ? 3 : (role.Equals("clanMaster") ? 4 : 0));
        }

        if (IsAdmin())
        {
            SFSSendRoomExtensionRequest("chatSpectator", es);
            SFSSendRoomExtensionRequest("chat", es);
        }
        else if (_sfs.MySelf.IsSpectator)
        {
            SFSSendRoomExtensionRequest("chatSpectator", es);
        }
        else
        {
            SFSSendRoomExtensionRequest("chat", es);
        }
    }

    public void SendGetChatSpectator()
    {
        SFSSendRoomExtensionRequest("getInfoChatSpectator");
    }

    public void SendChatLobby(string msg)
    {
        SFSObject es = new SFSObject();

        es.PutUtfString("message", VKCommon.ReplaceBadMessage(msg));
        es.PutUtfString("displayName", DatabaseManager._user.display_name);
        es.PutUtfString("userId", DatabaseManager._user.userid);
        es.PutInt("vipLevel", DatabaseManager.Instance.GetVipLevel());

        SFSSendZoneExtensionDefaultRequest("chatLobby", es);
    }

    public void SendGetChatLobby()
    {
        SFSSendZoneExtensionDefaultRequest("getInfoChat");
    }

    /// <summary>
    /// Clan chat adds the clan id and, when the sender is the clan master, colorId 4.
    /// </summary>
    public void SendChatClan(string msg, string clanId, bool isMaster)
    {
        SFSObject es = new SFSObject();

        es.PutUtfString("message", VKCommon.ReplaceBadMessage(msg));
        es.PutUtfString("displayName", DatabaseManager._user.display_name);
        es.PutUtfString("userId", DatabaseManager._user.userid);
        es.PutUtfString("clanId", clanId);
        es.PutInt("vipLevel", DatabaseManager.Instance.GetVipLevel());

        if (isMaster)
        {
            es.PutInt("colorId", 4);
        }

        SFSSendZoneExtensionDefaultRequest("chatClan", es);
    }

    public void SendGetChatClan(string clanId)
    {
        SFSObject es = new SFSObject();

        es.PutUtfString("clanId", clanId);

        SFSSendZoneExtensionDefaultRequest("getInfoChatClan", es);
    }

    public void SendKickPlayer(string uid)
    {
        SFSObject es = new SFSObject();
        es.PutUtfString("userKick", uid);

        SFSSendRoomExtensionRequest("kickUser", es);
    }

    /// <summary>
    /// Searches Lobby users to invite, passing the room bet as a filter; the result opens LInvite
    /// in OnUserFindResult.
    /// </summary>
    public void SendFindPlayerInLobby(string position = "LLobby")
    {
        VKLayerController.Instance.ShowLoading();

        SFSSendFindUsersRequest("Lobby", roomGameData.roomBet, position);
    }

    public void SendInvitePlayerJoinRoom(User user)
    {
        SendInvitePlayerJoinRoom(new List<User>() { user });
    }

    /// <summary>
    /// Builds the invite payload from the local player's profile and the room's settings; the last
    /// room password is added when one was used, so the invitee can join a protected room.
    /// </summary>
    public void SendInvitePlayerJoinRoom(List<User> users)
    {
        SFSObject p = new SFSObject();
        p.PutUtfString("command", "invite");
        p.PutUtfString("avatar", playerMe.info.avatar);
        p.PutUtfString("border", playerMe.info.border);
        p.PutLong("money", playerMe.info.money);
        p.PutInt("elo", playerMe.info.eloCoNgua);
        p.PutInt("eloUp", playerMe.info.eloCoUp);
        p.PutInt("userVip", playerMe.info.userVip);
        p.PutUtfString("userName", playerMe.info.userName);
        p.PutUtfString("displayName", playerMe.info.displayName);
        p.PutBool("isCoUp", roomGameData.isCoUp);
        p.PutUtfString("roomName", roomGameData.roomName);
        p.PutInt("roomId", _sfs.LastJoinedRoom.Id);
        p.PutLong("roomBet", roomGameData.roomBet);
        p.PutInt("turnTime", roomGameData.turnTime);
        p.PutInt("gameTime", roomGameData.gameTime);
        p.PutInt("addTime", roomGameData.addTime);

        if (!string.IsNullOrEmpty(lastRoomPass))
        {
            p.PutUtfString("password", lastRoomPass);
        }

        SFSSendInvitePlayerJoinRoomRequest(users, p);
    }

    public void SendGetRoomLog()
    {
        SFSSendRoomExtensionRequest("getLogUserEnterExit");
    }

    /// <summary>
    /// Stores which view should receive the log before requesting it; HandleGameLog reads the flag.
    /// </summary>
    public void SendGetGameLog(bool isEvalScore)
    {
        isLogEvalScore = isEvalScore;
        SFSSendRoomExtensionRequest("getGameLog");
    }

    public void SendAdminChangeGameConfig(SFSObject es)
    {
        SFSSendRoomExtensionRequest("adminChangeGameConfig", es);
    }

    public void SendDeleteClanRoom(int roomId)
    {
        SFSObject es = new SFSObject();
        es.PutInt("roomId", roomId);

        SFSSendZoneExtensionDefaultRequest("deleteClanRoom", es);
    }

    public void SendAdminNotify(string msg)
    {
        SFSObject es = new SFSObject();

        es.PutUtfString("notify", VKCommon.ReplaceBadMessage(msg));
        es.PutUtfString("displayName", DatabaseManager._user.display_name);
        es.PutUtfString("userId", DatabaseManager._user.userid);
        es.PutInt("vipLevel", DatabaseManager.Instance.GetVipLevel());

        SFSSendZoneExtensionDefaultRequest("adminNotify", es);
    }

    /// <summary>
    /// Asks the room to remove the user's own id from its ban list; success shows a popup in
    /// HandleRemoveBanId.
    /// </summary>
    public void SendResetDefenseArena()
    {
        SFSObject p = new SFSObject();
        p.PutUtfString("banId", DatabaseManager._user.userid);

        SFSSendRoomExtensionRequest("removeBanId", p);
    }

    public void SendPinChat(string pinMessage)
    {
        SFSObject p = new SFSObject();
        p.PutUtfString("pinMessage", pinMessage);

        SFSSendRoomExtensionRequest("pin", p);
    }

    /// <summary>
    /// Builds the whole game screen from the server's playing info, which answers each room join
    /// and each resync. It resets chat, role, master and red ids, reloads room data, fills both
    /// seats, sets up board and clocks, chooses the ready or finding-match flow, then sends any
    /// auto-invite and the one-time analytics. During a resync it first stops the reconnect wait
    /// and, if the game is running, clears the replay state, then clears recordType.
    /// </summary>
    private void HandlePlayingInfo(SFSObject sfo)
    {
        if (uiGamePlay == null)
        {
            return;
        }

        if (!string.IsNullOrEmpty(recordType))
        {
            StopWaitReconnect();

            switch (recordType)
            {
                case "KYPHO":
                    {
                        if (GamePlayManager.isGameRuning)
                        {
                            CloseRecordAndReopenRoom();
                        }
                    }
                    break;
                case "EVALSCORE":
                    {
                        if (GamePlayManager.isGameRuning)
                        {
                            CloseRecordAndReopenRoom();
                        }
                    }
                    break;
            }
        }

        recordType = null;
        gameState = GameState.WAITING;
        sfsMessages = new List<SfsMessage>();

        VKLayerController.Instance.HideLoading();
        uiGamePlay.ClearUI();

        isEnemyReady = false;

        masterId = sfo.GetUtfString("roomMaster");
        playerRed = sfo.GetUtfString("redPlayer");


        if (sfo.ContainsKey("role"))
        {
            role = sfo.GetUtfString("role");
        }
        else
        {
            role = "";
        }

        RoomVariable roomData = _sfs.LastJoinedRoom.GetVariable("roomDetails");
        roomGameData = new SfsRoomDetail((SFSObject)roomData.GetSFSObjectValue(), _sfs.LastJoinedRoom.Id);
        roomGroupId = _sfs.LastJoinedRoom.GroupId;

        uiGamePlay.uiMe.SetGameTimeSpecial(roomGameData.gameTime);
        uiGamePlay.uiEnemy.SetGameTimeSpecial(roomGameData.gameTime);

        GamePlayManager.Instance.InitGameTypeFirst(roomGameData.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA);

        // The id shown with the bet is the server room id for admins, tournaments, show matches
        // and ordinary rooms, the clan room id in clan rooms, and the fixed value 88888 for rank
        // rooms of the normal game type.
        if (IsAdmin())
        {
            uiGamePlay.LoadRoomBet(roomGameData.roomBet, _sfs.LastJoinedRoom.Id);
        }
        else
        {
            if (roomGameData.isTournament || roomGameData.isShowMatch)
            {
                uiGamePlay.LoadRoomBet(roomGameData.roomBet, _sfs.LastJoinedRoom.Id);
            }
            else if (roomGameData.isClan)
            {
                uiGamePlay.LoadRoomBet(roomGameData.roomBet, roomGameData.clanRoomId);
            }
            else if (roomGameData.isRankMatch && !roomGameData.isCoUp)
            {
                uiGamePlay.LoadRoomBet(roomGameData.roomBet, 88888);
            }
            else
            {
                uiGamePlay.LoadRoomBet(roomGameData.roomBet, _sfs.LastJoinedRoom.Id);
            }
        }

        GamePlayer p1 = new GamePlayer("");
        GamePlayer p2 = new GamePlayer("");
        SfsGameDetail sfsGD = null;
        // A game in progress: seats come from the game details. The player on turn gets the
        // server's remaining turn and game time; the other gets the room's full turn time and its
        // own saved game time. Spectators get no master flag here.
        if (sfo.ContainsKey("gameDetails"))
        {
            sfsGD = new SfsGameDetail((SFSObject)sfo.GetSFSObject("gameDetails"));

            p1 = new GamePlayer(sfsGD.playerList[0]);
            p2 = new GamePlayer(sfsGD.playerList[1]);

            p1.isMaster = _sfs.MySelf.IsSpectator ? false : p1.uid.Equals(masterId);
            p2.isMaster = _sfs.MySelf.IsSpectator ? false : p2.uid.Equals(masterId);

            p1.isRed = p1.uid.Equals(playerRed);
            p2.isRed = p2.uid.Equals(playerRed);

            if (p1.uid.Equals(sfsGD.currentTurn))
            {
                p1.UpdateTime(sfsGD.turnTime, sfsGD.gameTime);
                p2.UpdateTime(roomGameData.turnTime, p2.info.gameTime);
            }
            else
            {
                p1.UpdateTime(roomGameData.turnTime, p1.info.gameTime);
                p2.UpdateTime(sfsGD.turnTime, sfsGD.gameTime);
            }
        }
        else
        {
            // No game yet: the master seat comes first and defaults to red when the master is not
            // listed, and both seats start with the room's full times.
            SfsPlayerInfo masterIns = GetRoomDetailPlayerById(masterId);
            SfsPlayerInfo notMasterIns = GetRoomDetailPlayerById(masterId, true);

            if (masterIns != null)
            {
                p1 = new GamePlayer(masterIns);
                p1.isRed = p1.uid.Equals(playerRed);
                p1.isMaster = true;
            }
            else
            {
                p1.isRed = true;
                p1.isMaster = true;
            }
            p1.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);

            if (notMasterIns != null)
            {
                p2 = new GamePlayer(notMasterIns);
                p2.isRed = p2.uid.Equals(playerRed);
            }
            else
            {
                p2.isRed = false;
            }
            p2.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
        }

        // A spectator follows p1 unless the stored recordViewer matches p2; with no player in that
        // seat the spectator waits under VIEWER_WAITING_KEY. A player takes the seat bearing its
        // own name.
        if (_sfs.MySelf.IsSpectator)
        {
            VKAnalytics.TrackFirst("first_viewer");

            playerMe = p1;
            playerEnemy = p2;

            if (!string.IsNullOrEmpty(recordViewer))
            {
                if (recordViewer.Equals(p2.uid))
                {
                    playerMe = p2;
                    playerEnemy = p1;
                }

                recordViewer = "";
            }

            viewerSideId = string.IsNullOrEmpty(playerMe.uid) ? VIEWER_WAITING_KEY : playerMe.uid;
        }
        else
        {
            playerMe = p1.uid.Equals(_sfs.MySelf.Name) ? p1 : p2;
            playerEnemy = playerMe == p1 ? p2 : p1;

            viewerSideId = "";
        }

        if (!string.IsNullOrEmpty(playerMe.uid))
        {
            uiGamePlay.uiMe.InitPlayer(playerMe);
        }

        if (!string.IsNullOrEmpty(playerEnemy.uid))
        {
            uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
        }

        GamePlayManager.Instance.InitBattle(roomGameData.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA, playerMe.isRed ? ChessPlayer.RED : ChessPlayer.BLACK);

        bool hidden = false;
        if (sfsGD != null)
        {
            gameState = GameState.PLAYING;

            GamePlayManager.Instance.ConfigBoardLoad(sfsGD, playerMe.uid);

            GamePlayManager.Instance.StartBattleCheckKing();

            // The clock on turn counts the room's turn time, or the room overtime when that seat's
            // game time is used up.
            float turnTime = roomGameData.turnTime;
            if (playerMe.uid.Equals(sfsGD.currentTurn))
            {
                if (playerMe.gameTime <= 0)
                {
                    turnTime = roomGameData.overTime;
                }
                uiGamePlay.uiMe.StartCountDown(turnTime);
                GamePlayManager.Instance.SetMyTurn(true);
            }
            else
            {
                if (playerEnemy.gameTime <= 0)
                {
                    turnTime = roomGameData.overTime;
                }
                uiGamePlay.uiEnemy.StartCountDown(turnTime);
                GamePlayManager.Instance.SetMyTurn(false);
            }

            lastPlayerCurrentTurn = sfsGD.currentTurn;

            // Turns longer than 14 seconds arm a server turn check halfway through; example: 60
            // gives a check after 30 seconds.
            if (sfsGD.turnTime > 14)
            {
                StartWaitReconnect(sfsGD.turnTime);
            }
        }
        else
        {
            gameState = GameState.WAITING;
            // Waiting rank room: once full, the non-master readies automatically; otherwise the
            // finding-match panel shows, with the rank rules once per user. Other rooms show the
            // ready or wait button and, for clan or special rooms, the room detail panel.
            if (!IsViewer())
            {
                if (IsRankMatch())
                {
                    if (roomGameData.IsFull())
                    {
                        if (!playerMe.isMaster)
                        {
                            SendReady();
                        }
                    }
                    else
                    {
                        uiGamePlay.ShowFindingMatch();
                        if (!DatabaseManager._userCache.IsTutorialShowed("rankMatch"))
                        {
                            DatabaseManager._userCache.AddTutorial("rankMatch");
                            LTournamentRule.ShowRuleI2("50_PopupContents/RM_RULE");
                            hidden = true;
                        }
                    }
                }
                else
                {
                    ShowPlayerMiddleButton();
                    if (roomGameData.isClan || roomGameData.IsSpecialRoom(masterId.Equals(DatabaseManager._user.userid)))
                    {
                        LRoomDetailOnly uiRDO = (LRoomDetailOnly)VKLayerController.Instance.ShowLayer("LRoomDetailOnly");
                        uiRDO.Init(roomGameData);
                    }
                }
            }
        }

        // The defense-arena rules show once per user, but not in the same call that has just shown
        // the rank rules.
        if (!hidden && roomGameData.isDefense)
        {
            if (!DatabaseManager._userCache.IsTutorialShowed("defenseArena"))
            {
                DatabaseManager._userCache.AddTutorial("defenseArena");
                LTournamentRule.ShowRuleI2("0_DefenseArena/RULE");
            }
        }

        // GamePlayManager.isGameRuning is false for spectators and, for players, true only while
        // the game is in PLAYING.
        GamePlayManager.isGameRuning = _sfs.MySelf.IsSpectator ? false : gameState == GameState.PLAYING;

        uiGamePlay.ShowButton();

        uiGamePlay.ShowScore(roomGameData.isTournament);
        uiGamePlay.UpdateScore(roomGameData);

        // The reconnect layer closes a second later, after the rebuilt room is on screen.
        ClearReconnect(true);

        UpdateBuddyRoomId(_sfs.LastJoinedRoom.Id);
        uiGamePlay.LoadPinChat(roomGameData.pinMessage);

        if (_userAutoInvite != null)
        {
            SendInvitePlayerJoinRoom(_userAutoInvite);
            _userAutoInvite = null;
        }

        // One screen-view event per InitGame, named by room group and role; any failure falls back
        // to the plain name.
        if (!isTracked)
        {
            isTracked = true;

            try
            {
                string nameGA = "LGamePlay";
                if (_sfs.LastJoinedRoom.GroupId.Equals("games"))
                {
                    if (roomGameData.isTournament)
                    {
                        nameGA += "-showmatch";
                    }
                    else
                    {
                        nameGA += "-normal";
                    }
                }
                else if (_sfs.LastJoinedRoom.GroupId.Equals("tournaments"))
                {
                    nameGA += "-tournament";
                }
                else if (_sfs.LastJoinedRoom.GroupId.Equals("groups"))
                {
                    nameGA += "-group";
                }
                else if (_sfs.LastJoinedRoom.GroupId.Equals("events"))
                {
                    nameGA += "-event";
                }
                nameGA += IsViewer() ? "-viewer" : "player";

                VKAnalytics.TrackScreenView(nameGA);
            }
            catch
            {
                VKAnalytics.TrackScreenView("LGamePlay");
            }
        }
    }

    /// <summary>
    /// Updates the seat of a user the server says left. If room data still lists them, only their
    /// info and avatar are refreshed; otherwise the seat is emptied but keeps its colour. A waiting
    /// player then sees the finding-match or waiting panel, and a spectator whose followed player
    /// is gone drops to the waiting slot. Ignored in INIT and during a replay.
    /// </summary>
    private void HandleUserOutRoom(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        if (uiGamePlay == null)
        {
            return;
        }

        string idOut = sfo.GetUtfString("userName");

        ReloadRoomDetail();

        SfsPlayerInfo playerInfo = GetRoomDetailPlayerById(idOut);

        bool isDo = false;

        if (idOut.Equals(playerMe.uid))
        {
            if (playerInfo != null)
            {
                playerMe.UpdatePlayerInfo(playerInfo);
                uiGamePlay.uiMe.ReloadPlayerAvatar();
            }
            else
            {
                bool isRed = playerMe.isRed;

                playerMe = new GamePlayer("");
                playerMe.isRed = isRed;
                uiGamePlay.uiMe.ClearUI();
            }

            isDo = true;
        }
        else if (idOut.Equals(playerEnemy.uid))
        {
            if (playerInfo != null)
            {
                playerEnemy.UpdatePlayerInfo(playerInfo);
                uiGamePlay.uiEnemy.ReloadPlayerAvatar();
            }
            else
            {
                bool isRed = playerEnemy.isRed;

                playerEnemy = new GamePlayer("");
                playerEnemy.isRed = isRed;

                uiGamePlay.uiEnemy.ClearUI();
            }

            isDo = true;
        }

        if (isDo)
        {
            if (!IsViewer())
            {
                if (gameState == GameState.WAITING && !uiGamePlay.IsShowGameOver())
                {
                    if (IsRankMatch())
                    {
                        uiGamePlay.ShowFindingMatch();
                    }
                    else
                    {
                        uiGamePlay.ShowWaiting();
                    }
                }
            }
            else
            {
                if (idOut.Equals(viewerSideId) && playerInfo == null)
                {
                    viewerSideId = VIEWER_WAITING_KEY;
                }
            }

            isEnemyReady = false;

            uiGamePlay.ShowButton();

            VKAudioController.Instance.PlaySound("door_close");
        }
    }

    /// <summary>
    /// Stores the new master before the early return. A player then recomputes its own master flag
    /// and, while waiting with no game-over shown, refreshes the middle panel.
    /// </summary>
    private void HandleUpdateRoomMaster(SFSObject sfo)
    {
        masterId = sfo.GetUtfString("roomMaster");

        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        if (!IsViewer())
        {
            playerMe.isMaster = playerMe.info.userName.Equals(masterId);
            if (gameState == GameState.WAITING && !uiGamePlay.IsShowGameOver())
            {
                if (IsRankMatch())
                {
                    uiGamePlay.ShowFindingMatch();
                }
                else
                {
                    ShowPlayerMiddleButton();
                }
            }
        }
    }

    /// <summary>
    /// Applies a red-side change. A spectator in the waiting slot adopts the player on its current
    /// colour (the red player if playerMe was red, the other one if not) and the remaining player
    /// as enemy. A player already red and named red returns early; otherwise, outside a game, both
    /// colours are recomputed and the board is rebuilt unless a game-over is showing.
    /// </summary>
    private void HandleUpdateRedPlayer(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        playerRed = sfo.GetUtfString("redPlayer");
        if (string.IsNullOrEmpty(playerRed))
        {
            return;
        }

        if (_sfs.MySelf.IsSpectator)
        {
            ReloadRoomDetail();

            if (viewerSideId.Equals(VIEWER_WAITING_KEY))
            {
                SfsPlayerInfo user1 = playerMe.isRed ? GetRoomDetailPlayerById(playerRed) : GetRoomDetailPlayerById(playerRed, true);

                if (user1 != null)
                {
                    Debug.Log("userShouldView.userName " + user1.userName);

                    viewerSideId = user1.userName;

                    playerMe = new GamePlayer(user1);

                    playerMe.isMaster = false;
                    playerMe.isRed = viewerSideId.Equals(playerRed);
                    playerMe.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                    uiGamePlay.uiMe.InitPlayer(playerMe);
                }

                SfsPlayerInfo user2 = GetRoomDetailPlayerById(viewerSideId, true);

                if (user2 != null)
                {
                    playerEnemy = new GamePlayer(user2);

                    playerEnemy.isMaster = false;
                    playerEnemy.isRed = user2.userName.Equals(playerRed);
                    playerEnemy.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                    uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
                }

                return;
            }
            else
            {
                uiGamePlay.UpdateScore(roomGameData);
            }
        }

        if (playerMe.isRed && playerMe.uid.Equals(playerRed))
        {
            return;
        }

        if (gameState != GameState.PLAYING)
        {
            playerMe.isRed = playerMe.uid.Equals(playerRed);
            playerEnemy.isRed = !playerMe.isRed;

            if (!uiGamePlay.IsShowGameOver() && gameState != GameState.GAMEOVER)
            {
                GamePlayManager.Instance.ClearBattle();
                GamePlayManager.Instance.InitBattle(roomGameData.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA, playerMe.isRed ? ChessPlayer.RED : ChessPlayer.BLACK);

                uiGamePlay.ShowButton();
            }
        }
    }

    /// <summary>
    /// A ready event: spectators see a status line. In rank rooms a visible game-over is cleared,
    /// the master records the ready and the start countdown of 11 is shown. In other rooms the
    /// non-master sees its ready confirmed and the master gets the start button.
    /// </summary>
    private void HandleReady(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        if (IsViewerAndShowGameOver())
        {
            ClearAfterGameOver();
        }

        if (IsViewer())
        {
            uiGamePlay.ShowStatus(VKLanguage.GetI2LanguageTranslation("READIED"));
        }
        else
        {
            VKAudioController.Instance.PlaySound("ready");

            if (IsRankMatch())
            {
                if (IsShowGameOver())
                {
                    ClearAfterGameOver();
                }

                if (playerMe.isMaster)
                {
                    isEnemyReady = true;
                }

                GamePlayManager.Instance.ReadyBattle();

                uiGamePlay.ShowTimeStart(11);
            }
            else
            {
                if (!playerMe.isMaster)
                {
                    VKLayerController.Instance.HideLoading();

                    uiGamePlay.ShowStatus(VKLanguage.GetI2LanguageTranslation("READIED"));
                }
                else
                {
                    isEnemyReady = true;
                    uiGamePlay.ShowStart();
                }
            }
        }
    }

    /// <summary>
    /// Switches to PLAYING and starts the board; both turn trackers are cleared and isJustStartGame
    /// is set, so the first turn update skips the repeat check. During an EVALSCORE replay only the
    /// evaluation view is closed.
    /// </summary>
    private void HandleStartGame(SFSObject sfo)
    {
        if (gameState == GameState.INIT)
        {
            return;
        }

        if (!string.IsNullOrEmpty(recordType))
        {
            switch (recordType)
            {
                case "EVALSCORE":
                    {
                        uiGamePlay.EvalScoreCloseAndClear();
                    }
                    break;
            }

            return;
        }

        if (IsViewerAndShowGameOver())
        {
            ClearAfterGameOver();
        }

        isEnemyReady = false;

        VKLayerController.Instance.HideLoading();

        isJustStartGame = true;

        gameState = GameState.PLAYING;

        lastPlayerCurrentTurn = "";
        lastPlayerMove = "";

        uiGamePlay.StartGame();
        GamePlayManager.Instance.StartBattle();
        uiGamePlay.ShowButton();

        if (_sfs.MySelf.IsSpectator)
        {
            GamePlayManager.isGameRuning = false;
        }
        else
        {
            if (GamePlayManager.gameType == GamePlayType.CO_NGUA)
            {
                VKAnalytics.TrackFirst("first_play_congua");
                VKAnalytics.TrackCount("play_congua", 20);
            }
            else
            {
                VKAnalytics.TrackFirst("first_play_coup");
                VKAnalytics.TrackCount("play_coup", 20);
            }
        }
    }

    /// <summary>
    /// Start with a configured layout: the master loads its local setup and the other player the
    /// pieces sent by the server; then the same start steps as HandleStartGame run.
    /// </summary>
    private void HandleStartGame1(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        VKLayerController.Instance.HideLoading();

        if (playerMe.isMaster)
        {
            GamePlayManager.Instance.ConfigBoardLoad();
        }
        else
        {
            if (sfo.ContainsKey("pieces"))
            {
                List<SfsPiece> pieces = new List<SfsPiece>();
                ISFSArray piecesTemp = sfo.GetSFSArray("pieces");
                for (int i = 0; i < piecesTemp.Count; i++)
                {
                    pieces.Add(new SfsPiece((SFSObject)piecesTemp.GetSFSObject(i)));
                }

                GamePlayManager.Instance.ConfigBoardLoad(pieces);
            }
        }

        isJustStartGame = true;

        gameState = GameState.PLAYING;

        lastPlayerCurrentTurn = "";
        lastPlayerMove = "";

        uiGamePlay.StartGame();
        GamePlayManager.Instance.StartBattle();
        uiGamePlay.ShowButton();

        if (_sfs.MySelf.IsSpectator)
        {
            GamePlayManager.isGameRuning = false;
        }
    }

    /// <summary>
    /// Applies a turn change. It stops the pending turn check, starts the clock of the player on
    /// turn and stops the other, showing added-time and overtime effects unless this is the first
    /// update after the start. It then checks the turn sequence and arms the next checks.
    /// </summary>
    private void HandleUpdateCurrentTurn(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        StopWaitReconnect();

        string idTurn = sfo.GetUtfString("currentTurn");
        long turnTime = sfo.GetInt("turnTime");
        long gameTime = sfo.GetInt("gameTime");

        bool isMeTurn = idTurn.Equals(playerMe.uid);

        uiGamePlay.HideEffectBlood();

        // Without overtime a turn cannot exceed the remaining game time; example: turnTime 60 with
        // gameTime 45 becomes 45.
        if (roomGameData.overTime <= 0)
        {
            if (turnTime > gameTime)
            {
                turnTime = gameTime;
            }
        }

        if (isMeTurn)
        {
            playerMe.UpdateTime(turnTime, gameTime);

            uiGamePlay.uiEnemy.StopCountDown();
            if (!isJustStartGame)
            {
                uiGamePlay.uiEnemy.ShowTimeAdd(roomGameData.addTime);
                if (roomGameData.overTime > 0)
                {
                    if (playerEnemy.gameTime <= 0)
                    {
                        uiGamePlay.uiEnemy.ShowOverTimeReload(roomGameData.overTime);
                    }
                    else if (playerEnemy.gameTime < playerEnemy.turnTime)
                    {
                        // The reload effect shows when the first value from GetTimes is at or
                        // below the room overtime.
                        if (uiGamePlay.uiEnemy.GetTimes()[0] <= roomGameData.overTime)
                        {
                            uiGamePlay.uiEnemy.ShowOverTimeReload(roomGameData.overTime);
                        }
                    }
                }
            }
            uiGamePlay.uiMe.StartCountDown();
        }
        else
        {
            playerEnemy.UpdateTime(turnTime, gameTime);

            uiGamePlay.uiMe.StopCountDown();
            if (!isJustStartGame)
            {
                uiGamePlay.uiMe.ShowTimeAdd(roomGameData.addTime);
                if (roomGameData.overTime > 0)
                {
                    if (playerMe.gameTime <= 0)
                    {
                        uiGamePlay.uiMe.ShowOverTimeReload(roomGameData.overTime);
                    }
                    else if (playerMe.gameTime < playerMe.turnTime)
                    {
                        if (uiGamePlay.uiMe.GetTimes()[0] <= roomGameData.overTime)
                        {
                            uiGamePlay.uiMe.ShowOverTimeReload(roomGameData.overTime);
                        }
                    }
                }
            }
            uiGamePlay.uiEnemy.StartCountDown();
        }

        // First update after a start: if this client is not red and the turn is reported as its
        // own, a resync starts and isJustStartGame stays true. Otherwise the turn is recorded
        // directly and the turn flag set.
        if (isJustStartGame)
        {
            if (!playerMe.isRed)
            {
                if (idTurn.Equals(playerMe.uid))
                {
                    StartWaitReconnect(99999f);
                    return;
                }
            }

            isJustStartGame = false;

            GamePlayManager.Instance.SetMyTurn(isMeTurn);
            lastPlayerCurrentTurn = idTurn;

            if (turnTime > 14)
            {
                StartWaitReconnect(turnTime);
            }
        }
        else
        {
            // Later updates: a turn announced twice for the same id starts a resync; a new id is
            // recorded and IEWaitGetEventMove waits for the matching move before setting the turn
            // flag.
            StopWaitEventMove();

            if (idTurn.Equals(lastPlayerCurrentTurn))
            {
                StartWaitReconnect(99999f);
                return;
            }
            else
            {
                lastPlayerCurrentTurn = idTurn;

                StartWaitEventMove(isMeTurn);

                if (turnTime > 14)
                {
                    StartWaitReconnect(turnTime);
                }
            }
        }
    }

    /// <summary>
    /// With a description the server refused this client's move, so the local move is undone after
    /// one second. Otherwise the move is played on the board, or appended to the record or
    /// evaluation view during a replay. A second move in a row from the same user starts a resync;
    /// otherwise lastPlayerMove is updated and the turn flag waits for the matching turn.
    /// </summary>
    private void HandleMove(SFSObject sfo)
    {
        if (sfo.ContainsKey("description"))
        {
            if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
            {
                return;
            }

            LeanTween.delayedCall(1f, () =>
            {
                GamePlayManager.Instance.UndoLastMove();
            });
        }
        else
        {
            if (gameState == GameState.INIT)
            {
                return;
            }

            int fromCol = sfo.GetInt("fromCol");
            int fromRow = sfo.GetInt("fromRow");
            int toCol = sfo.GetInt("toCol");
            int toRow = sfo.GetInt("toRow");
            bool isCheck = sfo.GetBool("isCheck");

            string userId = sfo.GetUtfString("userName");

            SfsPiece pieceFrom = null;
            SfsPiece pieceTo = null;

            if (sfo.ContainsKey("pieceFrom"))
            {
                pieceFrom = new SfsPiece((SFSObject)sfo.GetSFSObject("pieceFrom"));
            }

            if (sfo.ContainsKey("pieceTo"))
            {
                pieceTo = new SfsPiece((SFSObject)sfo.GetSFSObject("pieceTo"));
            }

            if (!string.IsNullOrEmpty(recordType))
            {
                DGameLogItem itemLog = new DGameLogItem()
                {
                    time = 0,
                    guserid = userId,
                    action = "MOVE",
                    actionObj = new DGameLogMove()
                    {
                        moveP = pieceFrom != null ? new DGameLogChess(pieceFrom) : null,
                        targetP = pieceTo != null ? new DGameLogChess(pieceTo) : null,
                        isCheck = isCheck,
                        toC = toCol,
                        toR = toRow
                    },
                    actionStart = null,
                    actionEnd = null
                };

                SfsMove sfsMove = new SfsMove()
                {
                    fromCol = fromCol,
                    fromRow = fromRow,
                    toCol = toCol,
                    toRow = toRow,
                    isCheck = isCheck,
                    userName = userId
                };

                switch (recordType)
                {
                    case "KYPHO":
                        {
                            uiGamePlay.uiGameRecord.AddLogMove(itemLog, sfsMove);
                        }
                        break;
                    case "EVALSCORE":
                        {
                            uiGamePlay.uiEvalScore.AddLogMove(itemLog, sfsMove);
                        }
                        break;
                }
            }
            else
            {
                GamePlayManager.Instance.MoveChess(fromCol, fromRow, toCol, toRow, pieceFrom, pieceTo, userId.Equals(playerMe.uid), isCheck);

                StopWaitEventMove();
                if (!string.IsNullOrEmpty(lastPlayerMove) && lastPlayerMove.Equals(userId))
                {
                    Instance.StartWaitReconnect(99999f);
                }
                else
                {
                    lastPlayerMove = userId;
                    StartWaitEventMove(!lastPlayerMove.Equals(playerMe.uid));
                }
            }
        }
    }

    /// <summary>
    /// Passes the captured piece, or null when the message has none, to
    /// GamePlayManager.SetSfsBooty.
    /// </summary>
    private void HandleCapture(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        SfsPiece pieceFrom = null;

        if (sfo.ContainsKey("pieceCapture"))
        {
            pieceFrom = new SfsPiece((SFSObject)sfo.GetSFSObject("pieceCapture"));
        }

        GamePlayManager.Instance.SetSfsBooty(pieceFrom);
    }

    /// <summary>
    /// An incoming draw request; the popup's answer is sent back as the confirmation.
    /// </summary>
    private void HandleDraw(SFSObject sfo)
    {
        LPopup.OpenPopup("DRAW_REQUEST", "50_PopupContents/GP_DRAW_ACCEPT_CONFIRM", "ACCEPT", "NO", (bool isOk) =>
        {
            Instance.SendDrawConfirm(isOk);
        });
    }

    private void HandleDrawConfirm(SFSObject sfo)
    {
        bool isConfirmed = sfo.GetBool("confirm");
        if (!isConfirmed && !isMeConfirm)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_DRAW_REQUEST_REJECT", VKNotifyController.TypeNotify.Normal);
        }
    }

    /// <summary>
    /// The popup text depends on whether this client is red.
    /// </summary>
    private void HandleChangeRedPlayer(SFSObject sfo)
    {
        LPopup.OpenPopup("CHANGE_RED", playerMe.isRed ? "50_PopupContents/GP_CHANGE_RED_REQUEST_ACCEPT" : "50_PopupContents/GP_CHANGE_RED_SEND_ACCEPT", "ACCEPT", "NO", (bool isOk) =>
        {
            Instance.SendChangeRedPlayerConfirm(isOk);
        });
    }

    private void HandleChangeRedPlayerConfirm(SFSObject sfo)
    {
        bool isConfirmed = sfo.GetBool("confirm");
        if (!isConfirmed && !isMeConfirm)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_CHANGE_RED_REJECT", VKNotifyController.TypeNotify.Normal);
        }
    }

    /// <summary>
    /// Ends a game. In a replay it appends a game-over entry to the active record view and, for the
    /// up variant, requests the history record. Otherwise it stops the waits, sets GAMEOVER,
    /// applies clock effects per win type, updates rank-streak tracking, gold and Elo for players,
    /// and shows the result after the chosen delay.
    /// </summary>
    private void HandleGameOver(SFSObject sfo)
    {
        if (gameState == GameState.INIT)
        {
            return;
        }

        if (uiGamePlay == null)
        {
            return;
        }

        SfsGameOver sfsGO = new SfsGameOver(sfo);
        SfsGameDetail sfsGOGameDetail = null;
        if (GamePlayManager.gameType == GamePlayType.CO_UP)
        {
            if (sfo.ContainsKey("gameDetails"))
            {
                sfsGOGameDetail = new SfsGameDetail((SFSObject)sfo.GetSFSObject("gameDetails"));
            }
        }

        if (!string.IsNullOrEmpty(recordType))
        {
            DGameLogItem itemLog = new DGameLogItem()
            {
                time = 0,
                guserid = sfsGO.winner,
                action = "GOV",
                actionEnd = new DGameLogEnd(sfsGO),
                actionStart = null,
                actionObj = null
            };
            switch (recordType)
            {
                case "KYPHO":
                    {
                        uiGamePlay.uiGameRecord.AddLogGameOver(itemLog, sfsGOGameDetail);
                    }
                    break;
                case "EVALSCORE":
                    {
                        uiGamePlay.uiEvalScore.AddLogGameOver(itemLog, sfsGOGameDetail);
                    }
                    break;
            }

            if (GamePlayManager.gameType == GamePlayType.CO_UP)
            {
                GameWebService.SendGetHistoryRecordRequest(sfsGO.vanId);
            }

            return;
        }
        else
        {
            StopWaitEventMove();
            StopWaitReconnect();

            gameState = GameState.GAMEOVER;

            bool isWin = sfsGO.winner.Equals(playerMe.uid);
            bool isDraw = false;

            isQuit = false;

            vanIdGameOver = sfsGO.vanId;

            SfsPlayerAdd myData = sfsGO.FindPlayerById(playerMe.uid);
            SfsPlayerAdd enemyData = sfsGO.FindPlayerById(playerEnemy.uid);

            uiGamePlay.uiMe.StopCountDown();
            uiGamePlay.uiEnemy.StopCountDown();

            float timeDelay = 0;
            string strDesc = ThisGameManager.GetGameOverReason(sfsGO.winType, isWin);
            // Only NORMAL_WIN waits 2 seconds before the result; draw types set isDraw and QUIT
            // sets isQuit for ClearAfterGameOver.
            switch (sfsGO.winType)
            {
                case "NORMAL_WIN":
                    {
                        timeDelay = 2;
                    }
                    break;
                case "NORMAL_DRAW":
                case "DRAW_CONFIRM":
                case "DRAW_PLAYER_OUT":
                    {
                        isDraw = true;
                    }
                    break;
                case "QUIT":
                    {
                        isQuit = true;
                    }
                    break;
                case "TURN_TIME_OVER":
                    {
                        if (isWin)
                        {
                            // The loser's game-time display is zeroed only when their turn time
                            // was at least their remaining game time.
                            if (playerEnemy.turnTime >= playerEnemy.gameTime)
                            {
                                uiGamePlay.uiEnemy.FakeGameTimeNone();
                            }
                        }
                        else
                        {
                            if (playerMe.turnTime >= playerMe.gameTime)
                            {
                                uiGamePlay.uiMe.FakeGameTimeNone();
                            }
                        }
                    }
                    break;
                case "GAME_TIME_OVER":
                    {
                        if (isWin)
                        {
                            uiGamePlay.uiEnemy.FakeGameTimeNone();
                        }
                        else
                        {
                            uiGamePlay.uiMe.FakeGameTimeNone();
                        }
                    }
                    break;
            }

            GamePlayManager.isGameRuning = false;

            if (!IsViewer())
            {
                // A new opponent restarts the streak at 1 and the same opponent increments it;
                // example: three games in a row against one user leave 3.
                if (IsRankMatch())
                {
                    if (string.IsNullOrEmpty(_lastRankEnemyId) || !_lastRankEnemyId.Equals(enemyData.userName))
                    {
                        _lastRankEnemyId = enemyData.userName;
                        _lastRankMatchCount = 1;
                    }
                    else
                    {
                        ++_lastRankMatchCount;
                    }
                    _lastRankTime = System.DateTime.Now;
                }

                int eloOld = 0;
                int eloNew = (int)myData.elo;

                if (roomGameData.isCoUp)
                {
                    eloOld = playerMe.info.eloCoUp;
                    DatabaseManager.Instance.UpdateUserGoldAndEloUp(myData.money, eloNew, false);
                }
                else
                {
                    eloOld = playerMe.info.eloCoNgua;
                    DatabaseManager.Instance.UpdateUserGoldAndElo(myData.money, eloNew, false);
                }

                // A change of Elo tier shows the level-up layer one second after the result
                // appears.
                int rankOld = DatabaseManager._gameConfig.GetEloIndex(eloOld);
                int rankNew = DatabaseManager._gameConfig.GetEloIndex(eloNew);

                if (rankOld != rankNew)
                {
                    LeanTween.delayedCall(timeDelay + 1f, () =>
                    {
                        LLevelUp uiLevelUp = (LLevelUp)VKLayerController.Instance.ShowLayer("LLevelUp");
                        uiLevelUp.Init(roomGameData.isCoUp, eloOld, eloNew);
                    });
                }
            }

            LeanTween.delayedCall(timeDelay, () =>
            {
                GamePlayManager.Instance.GameOver(isWin, isDraw);

                uiGamePlay.ShowGameOver(myData, enemyData, strDesc);

                if (!IsViewer() & isWin)
                {
                    VKRateAppController.Instance.ShowRate();
                }

                if (GamePlayManager.gameType == GamePlayType.CO_UP && sfsGOGameDetail != null)
                {
                    if (!DatabaseManager._setting.openHiddenChessOff)
                    {
                        GamePlayManager.Instance.OpenHiddenChess(sfsGOGameDetail);
                    }
                }
            });
        }
        // Room data is reloaded after a non-replay game over so the score panel shows the updated
        // tally.
        ReloadRoomDetail();
        uiGamePlay.UpdateScore(roomGameData);
    }

    /// <summary>
    /// Reply to the halfway turn check: stops the reconnect wait, and if the server's turn holder
    /// differs from the last known one, starts a resync on the next frame.
    /// </summary>
    private void HandleCheckCurrentTurn(SFSObject sfo)
    {
        if (gameState == GameState.INIT || !string.IsNullOrEmpty(recordType))
        {
            return;
        }

        StopWaitReconnect();

        string idTurn = sfo.GetUtfString("currentTurn");
        if (!idTurn.Equals(lastPlayerCurrentTurn))
        {
            Instance.StartWaitReconnect(99999);
        }
    }

    /// <summary>
    /// Replaces the lobby history with the server's list and opens the chat layer on it.
    /// </summary>
    private void HandleInfoChatLobby(SFSObject sfo)
    {
        VKLayerController.Instance.HideLoading();

        LLobby uiLobby = VKLayerController.Instance.GetLayer<LLobby>();
        if (uiLobby != null)
        {
            uiLobby.HideChatNotify();
        }

        sfsMessagesLobby = new SfsListMessage(sfo).messages;

        LChat uiChat = (LChat)VKLayerController.Instance.ShowLayer("LChat");
        uiChat.LoadMessage(ChatUIPosition.INLOBBY, sfsMessagesLobby, false);
    }

    private void HandleChatLobby(SFSObject sfo)
    {
        SfsMessage sfsMsg = new SfsMessage(sfo);

        AddSfsMessageLobby(sfsMsg);
    }

    /// <summary>
    /// Room chat is ignored until playing info arrives; accepted lines go into the history and onto
    /// the game screen.
    /// </summary>
    private void HandleChat(SFSObject sfo)
    {
        if (gameState == GameState.INIT)
        {
            return;
        }

        SfsMessage sfsMsg = new SfsMessage(sfo);

        AddSfsMessage(sfsMsg);

        uiGamePlay.ShowChat(sfsMsg);
    }

    /// <summary>
    /// Replaces the room history with the spectator history, then fills the viewer chat panel.
    /// </summary>
    private void HandleInfoChatSpectator(SFSObject sfo)
    {
        sfsMessages = new SfsListMessage(sfo).messages;

        uiGamePlay.FirstLoadChatViewer();
    }

    private void HandleChatSpectator(SFSObject sfo)
    {
        if (gameState == GameState.INIT)
        {
            return;
        }

        SfsMessage sfsMsg = new SfsMessage(sfo);
        AddSfsMessage(sfsMsg);

        uiGamePlay.AddChatViewer(sfsMsg);
    }

    /// <summary>
    /// Clan chat history loads only when the community layer is open; otherwise the reply is
    /// dropped.
    /// </summary>
    private void HandleInfoChatClan(SFSObject sfo)
    {
        VKLayerController.Instance.HideLoading();

        LCommunity uiMenuCommunity = VKLayerController.Instance.GetLayer<LCommunity>();

        if (uiMenuCommunity != null)
        {
            uiMenuCommunity.tabClan.tabClanMain.OpenChat(new SfsListMessage(sfo));
        }
    }

    private void HandleChatClan(SFSObject sfo)
    {
        LCommunity uiMenuCommunity = VKLayerController.Instance.GetLayer<LCommunity>();

        if (uiMenuCommunity != null)
        {
            SfsMessage sfsMsg = new SfsMessage(sfo);
            uiMenuCommunity.tabClan.tabClanMain.AddChat(sfsMsg);
        }
    }

    private void HandleRoomLog(SFSObject sfo)
    {
        LRoomDetail uiRoomDetail = VKLayerController.Instance.GetLayer<LRoomDetail>();
        if (uiRoomDetail != null)
        {
            SfsListLog sfsListLog = new SfsListLog(sfo);
            uiRoomDetail.LoadLog(sfsListLog);
        }
    }

    /// <summary>
    /// Turns the downloaded log into a list for the record or evaluation view. The bytes are
    /// decoded with the platform default encoding, and the start and game-over entries have their
    /// actionObj key renamed to actionStart and actionEnd. The {"actions": wrapper and the final
    /// brace are removed so the text becomes a bare JSON array; example: {"actions":[A,B]} becomes
    /// [A,B]. Any failure shows the not-yet-available notice.
    /// </summary>
    private void HandleGameLog(SFSObject sfo)
    {
        VKLayerController.Instance.HideLoading();

        if (sfo.ContainsKey("data"))
        {
            string strLog = System.Text.Encoding.Default.GetString(sfo.GetByteArray("data").Bytes);

            try
            {
                strLog = strLog.Replace("\"action\":\"STAR\",\"actionObj\"", "\"action\":\"STAR\",\"actionStart\"");
                strLog = strLog.Replace("\"action\":\"GOV\",\"actionObj\"", "\"action\":\"GOV\",\"actionEnd\"");
                strLog = strLog.Replace("{\"actions\":[", "[");
                strLog = strLog.Remove(strLog.Length - 1, 1);
                if (uiGamePlay != null)
                {
                    SfsGameDetail sfsGameDetail = GamePlayManager.Instance.GetSfsGameDetail(playerMe.uid);
                    if (isLogEvalScore)
                    {
                        Debug.Log("VAO DAY");

                        uiGamePlay.uiEvalScore.Init(JsonMapper.ToObject<List<DGameLogItem>>(strLog), viewerSideId);
                        uiGamePlay.uiEvalScore.Show();
                    }
                    else
                    {
                        uiGamePlay.uiGameRecord.Init(JsonMapper.ToObject<List<DGameLogItem>>(strLog), sfsGameDetail, playerMe.uid);
                    }
                }
            }
            catch
            {
                VKNotifyController.Instance.AddNotify("RECORD_NOT_YET", VKNotifyController.TypeNotify.Error);
            }
        }
    }

    /// <summary>
    /// A successful admin config change (no description) refreshes the room detail view or the
    /// detail-only view. Outside a replay, the board then resets after a game over, or board and
    /// clocks are rebuilt while waiting.
    /// </summary>
    private void HandleAdminChangeGameConfig(SFSObject sfo)
    {
        VKLayerController.Instance.HideLoading();

        if (!sfo.ContainsKey("description"))
        {
            ReloadRoomDetail();
            LRoomDetail uiRoomDetail = VKLayerController.Instance.GetLayer<LRoomDetail>();
            if (uiRoomDetail != null)
            {
                uiRoomDetail.ReloadRoomDetail(roomGameData);
                LPopup.OpenPopup("ROOM_INFO", "50_PopupContents/RJ_CHANGE_SUCCESS", true);
            }
            else
            {
                LRoomDetailOnly uiRoomDetailOnly = VKLayerController.Instance.GetLayer<LRoomDetailOnly>();
                VKNotifyController.Instance.AddNotify("50_PopupContents/RJ_CHANGE_SUCCESS", VKNotifyController.TypeNotify.Success);

                if (uiRoomDetailOnly == null)
                {
                    uiRoomDetailOnly = (LRoomDetailOnly)VKLayerController.Instance.ShowLayer("LRoomDetailOnly");
                }

                uiRoomDetailOnly.Init(roomGameData);
            }

            if (!string.IsNullOrEmpty(recordType))
            {
                return;
            }

            if (gameState == GameState.GAMEOVER)
            {
                ClearAfterGameOver();
            }
            else if (gameState == GameState.WAITING)
            {
                GamePlayManager.Instance.ClearBattle();
                GamePlayManager.Instance.InitBattle(roomGameData.isCoUp ? GamePlayType.CO_UP : GamePlayType.CO_NGUA, playerMe.isRed ? ChessPlayer.RED : ChessPlayer.BLACK);

                uiGamePlay.uiMe.ClearTime();
                uiGamePlay.uiEnemy.ClearTime();

                uiGamePlay.uiMe.SetGameTimeSpecial(roomGameData.gameTime);
                uiGamePlay.uiEnemy.SetGameTimeSpecial(roomGameData.gameTime);

                if (!uiGamePlay.uiMe.goBtInvite.activeSelf)
                {
                    playerMe.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                    uiGamePlay.uiMe.InitPlayer(playerMe);
                }

                if (!uiGamePlay.uiEnemy.goBtInvite.activeSelf)
                {
                    playerEnemy.UpdateTime(roomGameData.turnTime, roomGameData.gameTime);
                    uiGamePlay.uiEnemy.InitPlayer(playerEnemy);
                }
            }
        }
    }

    /// <summary>
    /// Shows a non-empty admin broadcast as a running notice.
    /// </summary>
    private void HandleAdminNotify(SFSObject sfo)
    {
        if (sfo.ContainsKey("notify"))
        {
            string message = sfo.GetUtfString("notify");
            if (!string.IsNullOrEmpty(message))
            {
                VKNotifyController.Instance.ShowNotifyRun(message);
            }
        }
    }

    /// <summary>
    /// Reply to the reconnect query sent after joining the Lobby. A room id above 0 rejoins that
    /// room with the last password and drops any pending fast ids. Otherwise a pending
    /// fastJoinRoomId either starts a rank search ("find_ranking") or joins the parsed id, and a
    /// pending fastViewRoomId joins as spectator. Each is cleared after use, and a parse or join
    /// error closes the reconnect layer.
    /// </summary>
    private void HandleReconnectLobby(SFSObject sfo)
    {
        bool isDone = false;
        try
        {
            if (sfo.ContainsKey("result"))
            {
                SFSObject res = (SFSObject)sfo.GetSFSObject("result");
                int roomId = res.GetInt("roomId");
                if (roomId > 0)
                {
                    VKAnalytics.TrackFirst("first_reconnect");

                    JoinRoomAction(roomId, lastRoomPass);
                    isDone = true;
                }
                else
                {
                    // With nothing to rejoin and no fast join pending, the reconnect layer closes.
                    if (string.IsNullOrEmpty(fastJoinRoomId))
                    {
                        ClearReconnect();
                    }
                }
            }
        }
        catch
        {
            ClearReconnect();
        }

        if (!isDone)
        {
            if (!string.IsNullOrEmpty(fastJoinRoomId))
            {
                try
                {
                    if (fastJoinRoomId.Equals("find_ranking"))
                    {
                        VKAnalytics.TrackFirst("find_ranking_other");

                        VKLayerController.Instance.GetLayer<LLobby>().tabChoice.BtRankMatchClickListener();
                    }
                    else
                    {
                        VKAnalytics.TrackFirst("first_joinroom_fromlink");

                        JoinRoomAction(int.Parse(fastJoinRoomId));
                    }
                }
                catch
                {
                    ClearReconnect();
                }

                fastJoinRoomId = "";
            }

            if (!string.IsNullOrEmpty(fastViewRoomId))
            {
                try
                {
                    VKAnalytics.TrackFirst("first_viewroom_fromlink");

                    JoinRoomAction(int.Parse(fastViewRoomId), "", true);
                }
                catch
                {
                    ClearReconnect();
                }

                fastViewRoomId = "";
            }
        }
        else
        {
            fastJoinRoomId = "";
            fastViewRoomId = "";
        }
    }

    private void HandleDeleteClanRoom(SFSObject sfo)
    {
    }

    /// <summary>
    /// Confirms the ban-list removal requested by SendResetDefenseArena.
    /// </summary>
    private void HandleRemoveBanId(SFSObject sfo)
    {
        VKLayerController.Instance.HideLoading();

        LPopup.OpenPopup("SUCCESS", "0_DefenseArena/REMOVE_SUCCESS", true);
    }

    /// <summary>
    /// A pinned message is shown only while the game screen is open.
    /// </summary>
    private void HandlePin(SFSObject sfo)
    {
        if (sfo != null && sfo.ContainsKey("pinMessage") && uiGamePlay != null)
        {
            uiGamePlay.LoadPinChat(sfo.GetUtfString("pinMessage"));
        }
    }

    #region Wait

    /// <summary>
    /// Restarts the close routine so that only one instance runs.
    /// </summary>
    public void StartWaitCloseGamePlay(bool waitGameOver = false)
    {
        StopWaitCloseGamePlay();

        ieWaitClosePlay = IEWaitCloseGamePlay(waitGameOver);
        StartCoroutine(ieWaitClosePlay);
    }

    public void StopWaitCloseGamePlay()
    {
        if (ieWaitClosePlay != null)
        {
            StopCoroutine(ieWaitClosePlay);
            ieWaitClosePlay = null;
        }
    }

    /// <summary>
    /// Waits until a game screen exists and one frame passes, then, if asked, up to 1.5 seconds for
    /// GAMEOVER. If the game has ended, closing is left to ClearAfterGameOver by setting isQuit and
    /// isMeClickQuit, so the result stays visible; otherwise chats and the screen close now.
    /// </summary>
    public IEnumerator IEWaitCloseGamePlay(bool waitGameOver)
    {
        yield return new WaitUntil(() => uiGamePlay != null);

        yield return new WaitForEndOfFrame();

        if (waitGameOver)
        {
            float timer = 1.5f;
            while (true)
            {
                timer -= Time.deltaTime;
                if (timer < 0 || gameState == GameState.GAMEOVER)
                {
                    break;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        StopWaitEventMove();

        if (uiGamePlay != null)
        {

            if (gameState == GameState.GAMEOVER)
            {
                isQuit = true;
                isMeClickQuit = true;
            }
            else
            {
                ThisGameManager.CloseAllChat();
                uiGamePlay.Close();
            }
        }
    }

    /// <summary>
    /// If the last move already came from someone other than the player now on turn, the turn flag
    /// is set at once; otherwise a coroutine waits for that move.
    /// </summary>
    public void StartWaitEventMove(bool isMe)
    {
        StopWaitEventMove();

        if (!string.IsNullOrEmpty(lastPlayerMove) && !lastPlayerCurrentTurn.Equals(lastPlayerMove))
        {
            GamePlayManager.Instance.SetMyTurn(isMe);
        }
        else
        {
            ieWaitEventMove = IEWaitGetEventMove(isMe);
            StartCoroutine(ieWaitEventMove);
        }
    }

    public void StopWaitEventMove()
    {
        if (ieWaitEventMove != null)
        {
            StopCoroutine(ieWaitEventMove);
            ieWaitEventMove = null;
        }
    }

    /// <summary>
    /// Polls each frame for up to 3 seconds for a move that fits the announced turn. If it arrives,
    /// the turn flag is set; if not, a resync starts. Example: a move from A followed by a turn
    /// update to B passes the test at once.
    /// </summary>
    public IEnumerator IEWaitGetEventMove(bool isMe)
    {
        float timeout = 3f;
        do
        {
            if (!string.IsNullOrEmpty(lastPlayerMove) && !lastPlayerCurrentTurn.Equals(lastPlayerMove))
            {
                break;
            }

            yield return new WaitForEndOfFrame();

            timeout -= Time.deltaTime;
        }
        while (timeout >= 0);

        if (string.IsNullOrEmpty(lastPlayerMove) || lastPlayerCurrentTurn.Equals(lastPlayerMove))
        {
            StartWaitReconnect(99999);
        }
        else
        {
            GamePlayManager.Instance.SetMyTurn(isMe);
        }

        ieWaitEventMove = null;
    }

    /// <summary>
    /// Ignored outside PLAYING; a restart first stops any previous wait.
    /// </summary>
    public void StartWaitReconnect(float turntime = -1)
    {
        StopWaitReconnect();

        if (gameState != GameState.PLAYING)
        {
            return;
        }

        ieWaitReconnect = IEWaitReconnect(turntime);
        StartCoroutine(ieWaitReconnect);
    }

    public void StopWaitReconnect()
    {
        if (ieWaitReconnect != null)
        {
            StopCoroutine(ieWaitReconnect);
            ieWaitReconnect = null;
        }
    }

    /// <summary>
    /// Turn watchdog. A value above 99990 skips the wait and the 3-second grace, so the resync
    /// starts after one frame. A positive value waits half of it, sends getCurrentTurn and gives
    /// the reply 3 seconds; a reply stops this coroutine through StopWaitReconnect. A value of 0 or
    /// less goes straight to the 3-second grace without a check. If no reply stops the grace,
    /// recordType becomes "KYPHO" and the playing info is requested again. If that reply, which
    /// also stops this coroutine, is not in within 2 seconds, the reconnect popup shows.
    /// </summary>
    public IEnumerator IEWaitReconnect(float turntime)
    {
        float timeout = 3f;
        if (turntime > 99990)
        {
            timeout = 0;
        }
        else if (turntime > 0)
        {
            yield return new WaitForSeconds(turntime / 2f);
            SendCheckCurrentTurn();
        }

        do
        {
            yield return new WaitForEndOfFrame();

            timeout -= Time.deltaTime;
        }
        while (timeout >= 0);

        if (timeout < 0)
        {
            // While recordType is "KYPHO", live events are handled as replay input until
            // HandlePlayingInfo clears it.
            recordType = "KYPHO";
            string viewerNow = viewerSideId ?? "";

            PrepareCloseRecordAndReopenRoom(viewerNow);

            timeout = 2f;
            do
            {
                yield return new WaitForEndOfFrame();

                timeout -= Time.deltaTime;
            }
            while (timeout >= 0);

            if (timeout < 0)
            {
                recordType = null;
                recordViewer = "";
                ShowPopupReconnect();
            }
        }
        else
        {
            ieWaitReconnect = null;
        }
    }

    /// <summary>
    /// Offers a reconnect when the game, lobby, tournament or community screen is open; otherwise
    /// it only requests fresh game info. The popup action disconnects and returns to the main menu.
    /// On OK it also stores the room in fastViewRoomId for spectators or fastJoinRoomId for players
    /// and shows the reconnect layer. In every case it then requests the game info.
    /// </summary>
    public void ShowPopupReconnect()
    {
        Debug.Log("ShowPopupReconnect");

        System.Action<bool> actionOK = (bool isOK) =>
        {
            SFSDisconnect();

            VKLayerController.Instance.HideAllLayer();
            MenuBarController.Instance.OpenTabMainMenu();

            if (isOK)
            {
                if (roomGameData != null)
                {
                    if (IsViewer())
                    {
                        fastViewRoomId = roomGameData.roomId.ToString();
                    }
                    else
                    {
                        fastJoinRoomId = roomGameData.roomId.ToString();
                    }
                }

                uiReconnect = VKLayerController.Instance.ShowLayer("LReconnect");
            }

            GameWebService.SendGetGameInfoRequest();
        };

        bool pass = VKLayerController.Instance.IsLayerExisted<LGamePlay>();

        if (!pass)
        {
            pass = VKLayerController.Instance.IsLayerExisted<LLobby>();
        }

        if (!pass)
        {
            pass = VKLayerController.Instance.IsLayerExisted<LTournament>();
        }

        if (!pass)
        {
            pass = VKLayerController.Instance.IsLayerExisted<LCommunity>();
        }

        if (pass)
        {
            LPopup.OpenPopup("DISCONNECT", "50_PopupContents/SYS_ERROR_DISCONNECT", "RECONNECT", "", actionOK);
        }
        else
        {
            GameWebService.SendGetGameInfoRequest();
        }
    }

    /// <summary>
    /// Leaves the current room and closes the screen behind a waiting layer, queuing the current
    /// room id, or the given key such as "find_ranking", in fastJoinRoomId for HandleReconnectLobby
    /// to act on.
    /// </summary>
    public void ShowWaitJoinRoom(string fastJoin = "")
    {
        uiReconnect = VKLayerController.Instance.ShowLayer("LWaitJoinRoom");

        if (string.IsNullOrEmpty(fastJoin))
        {
            fastJoinRoomId = roomGameData.roomId.ToString();
        }
        else
        {
            fastJoinRoomId = fastJoin;
        }

        Instance.SendLeaveRoom();
        ThisGameManager.CloseAllChat();
        if (uiGamePlay != null)
        {
            uiGamePlay.Close();
        }
    }

    #endregion
}
