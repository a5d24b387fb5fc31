/*
 * Runs the in-room screen of a chess match: it shows the ready, start and status prompts, the
 * game-over panel, viewer chat, native ads and the eval-score feature, and turns button taps into
 * requests on SfsChessManager or GameWebService. Other game code drives it through the public
 * Show/Hide/Update methods, while replies from the web service come back through
 * OnWebServiceResponse. That listener is registered in ShowLayer and removed in HideLayer, so
 * replies are only handled while the layer is shown. ClearMiddleUI, ClearUI and ClearUIAll reset
 * progressively more of the screen, each one calling the smaller one first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System;
using System.Collections.Generic;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using Scrmizu;
using TMPro;
using LitJson;
using VKSdk.Notify;

public class LGamePlay : VKLayer
{
    /// <summary>
    /// Static, so the viewer's choice to show or hide the chat panel carries over to later rooms
    /// and layer instances; InitChatViewer reads it to restore that choice.
    /// </summary>
    public static bool isShowChatViewer = true;
    [Space (20)]
    [Header ("===========================================================")]
    public VKAdsNativeUI adNativeUIGameOver;
    public VKAdsNativeUI adNativeUIChat;
    [Space(10)]
    public VKWifi vkWifi;
    [Space(10)]
    public GameObject goReady;
    public GameObject goStart;
    public GameObject goEffectBlood;
    public GameObject goMenu;
    [Space(10)]
    public GameObject goGameOver;
    public GameObject goGameOverShare;
    public GameObject goGameOverDesc;
    public GameObject goGameOverText;
    public GameObject goGameOverBtFreeGold;
    public TMP_Text txtGameOverDesc;
    public Button btCloseGameOver;
    [Space(10)]
    public GameObject goBtDraw;
    public GameObject goBtSurrender;
    public GameObject goBtSendRed;
    public GameObject goBtRequestRed;
    public GameObject goBtViewSide;
    public GameObject goBtRecord;
    public GameObject goBtPinChat;
    public GameObject goBtVibrationOn;
    public GameObject goBtVibrationOff;
    [Space(10)]
    public GameObject goStatus;
    public TMP_Text txtStatus;
    [Space(10)]
    public RectTransform rectPlayerContent;
    [Space(10)]
    public UILGamePlayBubble uiBubble;
    [Space(10)]
    [Header ("VIEWER + BET")]
    public TMP_Text txtViewer;
    public TMP_Text txtRoomBet;
    public TMP_Text txtRoomId;
    [Space(10)]
    [Header ("CONFIG BOARD")]
    public GameObject goBtConfigBoard;
    public List<GameObject> goConfigBoards;
    public Image imgConfigBoardCurrentTurn;
    public List<Sprite> sprConfigBoardCurrentTurns;
    [Space(10)]
    public UILGamePlayPlayer uiMe;
    public UILGamePlayPlayer uiEnemy;
    [Space(10)]
    public GameObject goChatNotify;
    [Space(40)]
    [Header ("VIEWER CHAT")]
    public UILGamePlayChat uiViewerChat;
    [Space(10)]
    public Animator animViewer;
    [Space(10)]
    public GameObject goButtonZoomIn;
    [Space(10)]
    public TMP_Text txtViewer2;
    public TMP_Text txtRoomBet2;
    public TMP_Text txtRoomId2;
    //RECORD
    [Space (40)]
    [Header ("RECORD")]
    public UILGamePlayLog uiGameRecord;

    [Space (40)]
    [Header ("FINDING")]
    public GameObject goFindingMatch;
    public VKCountUpLite vkFindingCount;
    public GameObject goStartCountDown;
    public VKCountDown vkStartCountDown;

    [Space (40)]
    public GameObject goAutoReady;
    public GameObject goAutoStart;

    //EVAL SCORE
    [Header ("EVAL SCORE")]
    [Space (40)]
    public UILGamePlayScoreManager uiEvalScore;
    [Space(10)]
    public GameObject goBtEvalScore;
    public TMP_Text txtEvalScore;

    [Header ("PIN CHAT")]
    public UILGamePlayPinChat uiPinChat;

    /// <summary>
    /// The side that moves first when the board is set up by hand; it toggles between RED and BLACK
    /// and is sent with the piece list in ButtonStartGameClickListener.
    /// </summary>
    private ChessPlayer playerConfigBoard = ChessPlayer.RED;

    /// <summary>
    /// Set in ShowLayer; HideLayer uses the time elapsed since then to pick which music to resume.
    /// </summary>
    private DateTime timeStart;

    /// <summary>
    /// Holds the pending coroutine that shows the chat ad, so HideNativeAdsChat can stop it before
    /// it fires.
    /// </summary>
    private IEnumerator ieWaitLoadNativeAdsChat;
    /***********************************************************************************************************/
    // Main methods

    private DBagItem bagEvalScore;
    /// <summary>
    /// Set just before a use-item request for the eval score, so the shared "cotheUseItem" reply is
    /// acted on only when this layer sent it.
    /// </summary>
    private bool useItemEvalScore = false;
    public override void StartLayer()
    {
        base.StartLayer();
        useItemEvalScore = false;
        // Registers HideTimeStart with the start countdown, so it runs whenever the countdown
        // invokes its listeners.
        vkStartCountDown.AddListener(HideTimeStart);
        Vector2 rectSize = VKNotifyController.Instance.GetRectSize ();
        // A zero size from the notify controller means no measurement is available, and the player
        // panel keeps its width from the scene.
        if (rectSize != Vector2.zero) {
            float ratio = VKLayerController.Instance.screenRatio < 1.5f ? 0.95f : 0.8f;
            // Removes a fixed 750 units, scaled by the ratio, from the notify rect width and
            // converts the rest back to unscaled units. Example: width 1334 on a wide screen
            // (ratio 0.8) gives (1334 - 600) / 0.8 = 917.5; width 1024 with ratio 0.95 gives (1024
            // - 712.5) / 0.95 ≈ 327.9.
            rectPlayerContent.sizeDelta = new Vector2 ((rectSize.x - (750f * ratio)) * (1f / ratio), rectPlayerContent.sizeDelta.y);
        }
        int maxNameLength = VKLayerController.Instance.IsIpad() ? 16 : 12;
        uiMe.uiPlayerInfo.UpdateMaxNameLength (maxNameLength);
        uiEnemy.uiPlayerInfo.UpdateMaxNameLength (maxNameLength);
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.DisableClick();
        // Paired with RemoveListener in HideLayer; without the pair, replies would reach a hidden
        // layer or be handled twice.
        VKWebServiceController.Instance.AddListener (OnWebServiceResponse);
        VKGameConfig.Instance.SetTargetFarmeRate (true);
        timeStart = DateTime.Now;
        ThisGameManager.PlayMusicBattle ();
        LLobby layerLobby = VKLayerController.Instance.GetLayer<LLobby> ();
        if (layerLobby != null) {
            // Gives the lobby a back-reference to this layer.
            layerLobby.lGamePlay = this;
        }
        ShowVibration ();
        // Move hints are switched off each time the layer opens; this is not saved, so the saved
        // setting only changes through ButtonSettingClickListener.
        DatabaseManager._setting.suggetChessOn = false;
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        this.adNativeUIChat.Enable ();
        this.adNativeUIGameOver.Enable ();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        this.adNativeUIChat.Disable ();
        this.adNativeUIGameOver.Disable ();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener (OnWebServiceResponse);
        // Only after more than 600 seconds in the room does the background track restart; shorter
        // visits resume whatever music was playing before.
        if ((DateTime.Now - timeStart).TotalSeconds > 600)
        {
            ThisGameManager.PlayMusicBackground();
        }
        else
        {
            VKAudioController.Instance.PlayMusicLast();
        }
        // The screen is wiped and both ads are hidden here, so the next room starts from a blank
        // layer.
        ClearUIAll();
        HideNativeAdsGameOver ();
        HideNativeAdsChat ();
        ThisGameManager.Instance.StartWaitGoLobby (false);
        VKGameConfig.Instance.SetTargetFarmeRate (false);
    }

    public override void OnLayerOpenDone()
    {
        base.OnLayerOpenDone();
        MenuBarController.Instance.HideMenu();
        // Scrolling is only done on an active panel, because the chat layout is not built while
        // the panel is hidden.
        if (uiViewerChat.gameObject.activeSelf) {
            uiViewerChat.ScrollMessageToBottom ();
        }
    }

    public override void Close()
    {
        // Any chat, keyboard, room-detail or invite layers are closed first so they do not outlive
        // the room.
        CloseAllLayer ();
        uiEvalScore.Close();
        uiEvalScore.EvalScoreClear();
        base.Close();
    }

    public void ButtonReadyClickListener()
    {
        VKLayerController.Instance.ShowLoading ();
        SfsChessManager.Instance.SendReady ();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonStartGameClickListener()
    {
        VKLayerController.Instance.ShowLoading ();
        // In hand-set board mode the chosen first side and the current pieces go to the server;
        // otherwise a plain start is sent.
        if (GamePlayManager.isConfigBoard) {
            SfsChessManager.Instance.SendConfigBoardStart (playerConfigBoard, GamePlayManager.Instance.GetListSfsPieces ());
        } else {
            SfsChessManager.Instance.SendStart ();
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonViewerClickListener()
    {
        // With no spectators a notice is shown instead of opening an empty viewer list.
        if (SfsChessManager.Instance._sfs.LastJoinedRoom.SpectatorList.Count <= 0)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_VIEWER_EMPTY");
        }
        else
        {
            LViewer layer = VKLayerController.Instance.ShowLayer("LViewer").GetComponent <LViewer>();
            layer.Init(SfsChessManager.Instance._sfs.LastJoinedRoom.SpectatorList, SfsChessManager.Instance.roomGameData.isCoUp);
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonLoginClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonConfigBoardClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonMenuClickListener()
    {
        goMenu.SetActive(!goMenu.activeSelf);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonCloseMenuClickListener()
    {
        goMenu.SetActive(false);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonChangeCurrentTurnClickListener()
    {
        // Flips the first side and then refreshes the sprite that shows it.
        playerConfigBoard = (playerConfigBoard == ChessPlayer.RED) ? ChessPlayer.BLACK : ChessPlayer.RED;
        LoadConfigBoardCurrentTurn();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonSettingClickListener()
    {
        // The new value is saved to local data straight away, so the choice survives a restart.
        DatabaseManager._setting.suggetChessOn = !DatabaseManager._setting.suggetChessOn;
        VKNotifyController.Instance.AddNotify(DatabaseManager._setting.suggetChessOn ?"Ẩn các ô không đi được!" : "Không ẩn các ô không đi được!");
        DatabaseManager.Instance.SaveLocalData();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonVibrationClickListener()
    {
        DatabaseManager._setting.vibrationOn = !DatabaseManager._setting.vibrationOn;
        DatabaseManager.Instance.SaveLocalData();
        ShowVibration();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonShareClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Viewers and full rooms share the match for others to watch; a room with a free seat
        // shares a challenge to join, and both use the last joined room id.
        if (SfsChessManager.Instance.IsViewer() || SfsChessManager.Instance.IsPlayerFull())
        {
            //Share
            LShare.OpenShare("SHARE", "BATTLE_GOOD", 
                "50_PopupContents/GP_SHARE_MATCH_CONTENT", SfsChessManager.Instance._sfs.LastJoinedRoom.Id.ToString(), AutoActionType.BATTLE_VIEW);
        }
        else
        {
            //Challenge
            LShare.OpenShare("SHARE", "CHALLENGE",
                "50_PopupContents/GP_SHARE_CHALLENGE_CONTENT", SfsChessManager.Instance._sfs.LastJoinedRoom.Id.ToString(), AutoActionType.BATTLE);
        }
        goMenu.SetActive(false);
    }

    public void ButtonRoomInfoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (SfsChessManager.Instance.roomGameData != null)
        {
            LRoomDetail layerInfo = VKLayerController.Instance.ShowLayer("LRoomDetail").GetComponent<LRoomDetail>();
            layerInfo.Init(SfsChessManager.Instance.roomGameData, SfsChessManager.Instance.IsAdmin());
        }
        goMenu.SetActive(false);
    }

    public void ButtonRecordClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        goMenu.SetActive (false);
        // Nothing happens if the record panel is already open. Otherwise a game log is only
        // requested during a running game; the reply arrives through OnWebServiceResponse as
        // "historyRecord".
        if (!uiGameRecord.gameObject.activeSelf) {
            if (!SfsChessManager.Instance.IsGameRunning ()) {
                VKNotifyController.Instance.AddNotify ("RECORD_NOT_YET", VKNotifyController.TypeNotify.Error);
                return;
            }
            VKLayerController.Instance.ShowLoading ();
            SfsChessManager.Instance.SendGetGameLog (false);
        }
    }

    public void ButtonExitRoomClickListener()
    {
        // With no game running, or for a viewer, leaving needs no confirmation and the layer
        // closes at once. A seated player in a running game must confirm, and only a quit request
        // is sent; the layer is not closed here.
        if (!GamePlayManager.isGameRuning || SfsChessManager.Instance.IsViewer()) {
            SfsChessManager.Instance.SendLeaveRoom();
            ThisGameManager.CloseAllChat();
            Close();
        } else {
            LPopup.OpenPopup(
                "OUT_ROOM",
                "50_PopupContents/GP_OUTROOM_CONFIRM",
                "OK",
                "CLOSE",
                (isOk) =>
                {
                    if (isOk)
                    {
                        SfsChessManager.Instance.SendQuitGame();
                    }
                }
            );
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonSurrenderClickListener()
    {
        // Surrender and draw are only offered during a running game; otherwise a notice explains
        // why.
        if (GamePlayManager.isGameRuning) {
            LPopup.OpenPopup(
                "SURRENDER",
                "50_PopupContents/GP_SURRENDER_CONFIRM",
                "OK",
                "CLOSE",
                (isOk) =>
                {
                    if (isOk)
                    {
                        SfsChessManager.Instance.SendSurrender();
                    }
                }
            );
        } else {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_SURRENDER_MIN");
        }
        goMenu.SetActive(false);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonDrawClickListener()
    {
        if (GamePlayManager.isGameRuning) {
            LPopup.OpenPopup(
                "DRAW_REQUEST",
                "50_PopupContents/GP_DRAW_CONFIRM",
                "OK",
                "CLOSE",
                (isOk) =>
                {
                    if (isOk)
                    {
                        SfsChessManager.Instance.SendDraw();
                        VKAnalytics.TrackNoParam ("request_draw", "common");
                    }
                }
            );
        } else {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_DRAW_REQUEST_MIN");
        }
        goMenu.SetActive(false);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonSendRedClickListener()
    {
        // Swapping the red side is only allowed between games. The send and request buttons send
        // the same request and differ only in popup text and analytics event.
        if (!GamePlayManager.isGameRuning) {
            LPopup.OpenPopup(
                "CHANGE_RED_SEND",
                "50_PopupContents/GP_CHANGE_RED_SEND_CONFIRM",
                "OK",
                "CLOSE",
                (isOk) =>
                {
                    if (isOk)
                    {
                        SfsChessManager.Instance.SendChangeRedPlayer();
                        VKAnalytics.TrackNoParam ("send_red", "common");
                    }
                }
            );
        } else {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_CHANGE_RED_SEND_MIN");
        }
        goMenu.SetActive(false);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonRequesRedClickListener()
    {
        if (!GamePlayManager.isGameRuning) {
            LPopup.OpenPopup(
                "CHANGE_RED_REQUEST",
                "50_PopupContents/GP_CHANGE_RED_REQUEST_CONFIRM",
                "OK",
                "CLOSE",
                (isOk) =>
                {
                    if (isOk)
                    {
                        SfsChessManager.Instance.SendChangeRedPlayer();
                        VKAnalytics.TrackNoParam ("request_red", "common");
                    }
                }
            );
        } else {
            VKNotifyController.Instance.AddNotify("50_PopupContents/GP_CHANGE_RED_REQUEST_MIN");
        }
        goMenu.SetActive(false);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonChatClickListener()    
    {
        // A viewer with the chat panel open gets only the keyboard, because messages already show
        // in the panel; everyone else gets the full chat layer, with sending allowed only for
        // players.
        if (SfsChessManager.Instance.IsViewer() && isShowChatViewer == true)
        {
            VKLayerController.Instance.ShowLayer ("LChatKeyboard");
        }
        else
        {
            LChat layerChat = VKLayerController.Instance.ShowLayer("LChat").gameObject.GetComponent<LChat>();
            layerChat.LoadMessage(ChatUIPosition.INGAME, SfsChessManager.Instance.sfsMessages, !SfsChessManager.Instance.IsViewer(), "", false);
        }
        // The unread marker is cleared because the chat is now open.
        HideChatNotify ();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonViewSideClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The side switch goes to the first open view that has its own board: the record panel,
        // then the eval-score panel, and otherwise the live board.
        if (uiGameRecord.gameObject.activeSelf) {
            uiGameRecord.ChangeViewerSide ();
            return;
        }
        if (uiEvalScore._score.IsActive()) {
            uiEvalScore.ChangeViewerSide();
            return;
        }
        SfsChessManager.Instance.ChangeViewerSide();
    }

    public void ButtonCloseGameOverClickListener()
    {
        HideGameOver();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonShareGameOverClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        //Share
        LShare.OpenShare("SHARE", "BATTLE_GOOD", 
            "50_PopupContents/GP_SHARE_REPLAY_CONTENT", SfsChessManager.Instance.vanIdGameOver, AutoActionType.HISTORY);
    }

    public void ButtonCloseAdsGameOverClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        HideNativeAdsGameOver();
    }

    public void ButtonCloseAdsChatClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        HideNativeAdsChat();
    }

    public void ButtonViewPlayerClickListener(UILGamePlayPlayer uiPlayer)
    {
        // Empty seats and seats without profile info do nothing.
        if (uiPlayer.player == null || uiPlayer.player.info == null) {
            return;
        }
        // Worked through: a seated room master outside a running game, or an admin anywhere, may
        // act on the user. For viewers only admins may, and in tournament show or rank matches
        // only admins may as well. A seated player tapping their own seat opens nothing.
        bool isSpeak = (uiMe.player != null && uiMe.player.isMaster && !GamePlayManager.isGameRuning) || SfsChessManager.Instance.IsAdmin();

        if (SfsChessManager.Instance.IsViewer()) 
        {
            isSpeak = SfsChessManager.Instance.IsAdmin ();
        } 
        else 
        {
            if (uiPlayer.Equals (uiMe)) {
                return;
            }
            if (SfsChessManager.Instance.IsTournamentShowMatchOrRank()) {
                isSpeak = SfsChessManager.Instance.IsAdmin();
            }
        }
        DUserInfoShort layerUser = new DUserInfoShort(uiPlayer.player.info);
        // The game-type flag 1 is passed only for CO_UP games when a GamePlayManager exists;
        // otherwise 0 is passed.
        if (GamePlayManager.Instance != null) {
            LUserDetail lDetail = VKLayerController.Instance.ShowLayer ("LUserDetail").GetComponent<LUserDetail>();
            lDetail.Init (layerUser, LUserDetail.UserDetailType.InBattle, isSpeak, (GamePlayManager.gameType == GamePlayType.CO_UP) ? 1 : 0);
        } else {
            LUserDetail lDetail = VKLayerController.Instance.ShowLayer ("LUserDetail").GetComponent<LUserDetail>();
            lDetail.Init (layerUser, LUserDetail.UserDetailType.InBattle, isSpeak, 0);
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void ButtonInviteClickListener(bool isMe)
    {
        // For viewers, tapping a seat is a request to join. Defense rooms check in order the ban
        // list, then minimum Elo, then gold against the room bet, and stop at the first failure.
        // Other non-tournament rooms check gold for gold matches, or ask for the password in clan
        // matches that have one.
        if (SfsChessManager.Instance.IsViewer()) 
        {
            if(SfsChessManager.Instance.IsDefense())
            {
                if (SfsChessManager.Instance.IsBanId (DatabaseManager._user.userid)) 
                {
                    // A banned user either gets a lose notice or the defense-arena confirm layer,
                    // depending on IsRemoveBanId.
                    if (SfsChessManager.Instance.IsRemoveBanId (DatabaseManager._user.userid)) 
                    {
                        LPopup.OpenPopup ("NOTIFICATION", "0_DefenseArena/LOSE_DESC", true);
                    } 
                    else 
                    {
                        VKLayerController.Instance.ShowLayer ("LDefenseArenaConfirm");
                    }
                    return;   
                }
                if (!SfsChessManager.Instance.IsMinEloOk ())
                {
                    string descMessage = VKLanguage.GetI2LanguageTranslation ("0_DefenseArena/ELO_NOT_ENOUGH");
                    LPopup.OpenPopup ("NOTIFICATION", string.Format(descMessage, SfsChessManager.Instance.roomGameData.minElo), true);
                    return;
                }
                // Example: a bet of 1000 with 800 gold stops here with the not-enough-gold popup.
                if (SfsChessManager.Instance.roomGameData.roomBet > DatabaseManager._user.gold_money) {
                    LPopup.OpenPopup ("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", true);
                    return;
                }
                SfsChessManager.Instance.ShowWaitJoinRoom ("");
                return;
            }
            else if (!SfsChessManager.Instance.IsTournamentShowMatchOrRank ())
            {
                if (SfsChessManager.Instance.IsGoldMatch ()) {
                    if (SfsChessManager.Instance.roomGameData.roomBet > DatabaseManager._user.gold_money) {
                        LPopup.OpenPopup ("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", true);
                        return;
                    }
                    SfsChessManager.Instance.ShowWaitJoinRoom ("");
                    return;
                }
                if (SfsChessManager.Instance.IsClanMatch ()) {
                    string roomPass = SfsChessManager.Instance.roomGameData.roomPass;
                    if (string.IsNullOrEmpty (roomPass)) {
                        SfsChessManager.Instance.ShowWaitJoinRoom ("");
                    } else {
                        LClanPass clanPass = VKLayerController.Instance.ShowLayer ("LClanPass").gameObject.GetComponent <LClanPass>();
                        clanPass.Init (roomPass, () => {
                            SfsChessManager.Instance.ShowWaitJoinRoom ("");
                        });
                    }
                }
            }
        } 
        else 
        {
            // A seated player can only invite from the enemy's empty side, and only as room master
            // outside tournament and defense rooms.
            if(!isMe && uiMe.player != null && uiMe.player.isMaster && !SfsChessManager.Instance.IsTournamentShowMatchOrRank() && !SfsChessManager.Instance.IsDefense())
            {
                SfsChessManager.Instance.SendFindPlayerInLobby("LLobby");
                VKAudioController.Instance.PlaySound("buttonclick_1");
            }
        }
    }

    public void ButtonZoomInClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // An open eval-score panel takes the place of the chat, so this button closes it and
        // leaves the chat hidden.
        if (uiEvalScore._score.IsActive()) {
            uiEvalScore.Close();
            HideChatViewer ();
            isShowChatViewer = false;
            return;
        }
        if (isShowChatViewer) {
            HideChatViewer ();
            isShowChatViewer = false;
        } else {
            ShowChatViewer ();
            isShowChatViewer = true;
        }
    }

    public void ButtonFreeGoldClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLayer ("LFreeGold");
    }

    public void ButtonPinChatClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LPinChat pinChat = VKLayerController.Instance.ShowLayer ("LPinChat").gameObject.GetComponent <LPinChat>();
        pinChat.Init (SfsChessManager.Instance.GetPinMessage());
        goMenu.SetActive(false);
    }

    public void ButtonEvalScoreClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (uiEvalScore._score.IsActive()) {
            uiEvalScore.Close();
            ShowChatViewer();
            isShowChatViewer = true;
            return;
        }
        // A score needs a running game with at least one turn played; currentTurn 0 shows the same
        // notice as the record button.
        if (!SfsChessManager.Instance.IsGameRunning () || GamePlayManager.currentTurn <= 0) {
            VKNotifyController.Instance.AddNotify ("RECORD_NOT_YET", VKNotifyController.TypeNotify.Error);
            return;
        }
        // An evaluation already made for this game is shown again without using another card.
        if (uiEvalScore.isEvalScored) {
            uiEvalScore.Show();
            return;
        }
        // No card owned (a null bag entry or the "0/1" label from EvalScoreLoadItem) sends the
        // player to the purchase layer, which calls EvalScoreLoadItem back to refresh the count.
        if (bagEvalScore == null || txtEvalScore.text.Equals("0/1"))
        {
            LEvalScorePackage layerEvalScore = VKLayerController.Instance.ShowLayer("LEvalScorePackage").GetComponent<LEvalScorePackage>();
            layerEvalScore.Init(EvalScoreLoadItem);
            return;
        }
        // The flag must be set before the request so the "cotheUseItem" reply is claimed by this
        // layer.
        useItemEvalScore = true;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendCoTheUseItem(bagEvalScore.shopid);

    }

    public void ButtonEvalScorePackageClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LEvalScorePackage layerEvalScore = VKLayerController.Instance.ShowLayer("LEvalScorePackage").GetComponent<LEvalScorePackage>();
        layerEvalScore.Init(EvalScoreLoadItem);
    }

    /***********************************************************************************************************/

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        // Each reply is dispatched by its request code; codes not listed here are ignored.
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code) {
            case "historyRecord":
                if (status == VKWebServiceStatus.OK) {
                    try {
                        // A log reply is applied only if the record panel is open when it arrives;
                        // parse errors are swallowed and leave the panel as it was.
                        if (uiGameRecord.gameObject.activeSelf) {
                            DGameLogInfo dataGameLog = JsonMapper.ToObject<DGameLogInfo> (data);
                            uiGameRecord.UpdateGameLogs (dataGameLog.data);
                        }
                    } catch {
                    }
                }
                break;
            case "adsFreeGold":
                if (status == VKWebServiceStatus.OK) {
                    // The free-gold button is hidden on any OK reply, even when the money value
                    // fails to parse.
                    goGameOverBtFreeGold.SetActive(false);
                    try
                    {
                        DPaymentDone dataPayment = JsonMapper.ToObject<DPaymentDone>(data);
                        long money = 0;
                        long.TryParse (dataPayment.money, out money);
                        // A money value that is missing or not a number parses to 0 and leaves the
                        // player info unchanged.
                        if (money > 0) 
                        {
                            uiMe.UpdatePlayerInfo (money, -10);
                        }
                    }
                    catch{}
                }
                break;
            case "cotheUseItem":
                if (useItemEvalScore)
                {
                    // The flag is cleared before the status is checked, so a failed reply also
                    // ends the pending use and hides the loading view.
                    useItemEvalScore = false;
                    VKLayerController.Instance.HideLoading();

                    if (status == VKWebServiceStatus.OK)
                    {
                        DPuzzleUseItem dataPuzzleUseItem = JsonMapper.ToObject<DPuzzleUseItem>(data);
                        int itemId = 0;
                        int.TryParse(dataPuzzleUseItem.current_item, out itemId);
                        // A negative remaining count from the server is stored as 0.
                        if (itemId < 0)
                        {
                            itemId = 0;
                        }
                        DatabaseManager.Instance.ReplateUserNunberItem(ProductType.CARD, "callania.tuongky.evalscore", itemId);
                        EvalScoreLoadItem();
                        VKLayerController.Instance.ShowLoading();
                        // After the card is used, the log is fetched with true, which sets it
                        // apart from the plain record request sent with false.
                        SfsChessManager.Instance.SendGetGameLog(true);
                    }
                }
            break;
        }
    }
    /***********************************************************************************************************/

    public void StartGame()
    {
        // Resets the prompts and action buttons but not player panels or chat.
        ClearUI();
    }

    public void ShowLogin()
    {
        ClearMiddleUI();
    }

    public void ShowWaiting()
    {
        // Any other middle prompt is replaced by the waiting text.
        ShowStatus(VKLanguage.GetI2LanguageTranslation("WAITING_PLAYER") + " . . .");
    }

    public void ShowButton()
    {
        // Visibility rules: viewers get view-side and record, admins get pin chat, seated players
        // get draw and surrender only during a game. Red-side swap buttons appear only between
        // games in a full room, send for the red player and request for the other. Example:
        // seated, idle, full room, playing black shows only the request button of the two.
        bool isViewer = SfsChessManager.Instance.IsViewer();
        bool isPlayerFull = SfsChessManager.Instance.IsPlayerFull();
        bool isGameRuning = GamePlayManager.isGameRuning;
        bool isPlayRed = (GamePlayManager.myPlayer == ChessPlayer.RED);
        
        goBtViewSide.SetActive(isViewer);
        goBtRecord.SetActive(isViewer);
        goBtPinChat.SetActive(SfsChessManager.Instance.IsAdmin());
        goBtDraw.SetActive(!isViewer && isGameRuning);
        goBtSurrender.SetActive(!isViewer && isGameRuning);
        goBtSendRed.SetActive((!isViewer && !isGameRuning) && isPlayerFull && isPlayRed);
        goBtRequestRed.SetActive((!isViewer && !isGameRuning) && isPlayerFull && !isPlayRed);
        // Eval score is offered only to viewers of CO_NGUA games; the item count is refreshed
        // right after, because EvalScoreLoadItem returns early while the button is hidden.
        goBtEvalScore.SetActive(isViewer && GamePlayManager.gameType == GamePlayType.CO_NGUA);
        EvalScoreLoadItem();
    }

    public void ShowReady()
    {
        ClearMiddleUI();
        // Clan matches and show matches outside defense rooms hide the auto-ready toggle; the
        // ready button itself is always shown.
        bool isShowMatch = SfsChessManager.Instance.IsClanMatch () || (!SfsChessManager.Instance.IsDefense() && SfsChessManager.Instance.IsShowMatch ());
        goAutoReady.SetActive (!isShowMatch);
        goReady.SetActive(true);
    }

    public void ShowStart()
    {
        // While the game-over panel is up the start prompt is held back; HideGameOver hides the
        // panel first and then calls this, so the prompt can appear.
        if (goGameOver.activeSelf) {
            return;
        }
        ClearMiddleUI();
        bool isShowMatch = SfsChessManager.Instance.IsClanMatch () || (!SfsChessManager.Instance.IsDefense() && SfsChessManager.Instance.IsShowMatch ());
        goAutoStart.SetActive (!isShowMatch);
        goStart.SetActive(true);
    }

    public void ShowStatus(string text)
    {
        ClearMiddleUI();
        goStatus.SetActive(true);
        txtStatus.text = text;
        // The board's own text is hidden while the status is shown, and ClearMiddleUI turns it
        // back on.
        GamePlayManager.Instance.SetBoardTextActive(false);
    }

    public void ShowVibration()
    {
        goBtVibrationOn.SetActive(false);
        goBtVibrationOff.SetActive(false);
    }

    public void ShowButtonConfigBoard()
    {
    }

    public void ShowConfigBoard()
    {
    }

    public void HideConfigBoard()
    {
        goConfigBoards.ForEach(a => a.SetActive(false));
    }

    public void LoadConfigBoardCurrentTurn()
    {
        // Uses the enum's integer value as the index, so the sprite list needs an entry for RED
        // and for BLACK in that order.
        imgConfigBoardCurrentTurn.sprite = sprConfigBoardCurrentTurns[(int)playerConfigBoard];
    }

    public void ShowEffectBlood()
    {
        // The blood effect never shows for viewers.
        goEffectBlood.SetActive(!SfsChessManager.Instance.IsViewer());
    }

    public void HideEffectBlood()
    {
        goEffectBlood.SetActive(false);
    }

    public void ClearMiddleUI()
    {
        // Every middle prompt calls this first, which keeps at most one of status, ready, start or
        // game-over on screen.
        GamePlayManager.Instance.SetBoardTextActive(true);
        goStatus.SetActive(false);
        goReady.SetActive(false);
        goStart.SetActive(false);
        goGameOver.SetActive(false);
        goGameOverBtFreeGold.SetActive(false);
        goEffectBlood.SetActive(false);
    }

    public void ClearUI()
    {
        ClearMiddleUI();
        goBtConfigBoard.SetActive(false);
        goConfigBoards.ForEach(a => a.SetActive(false));
        goBtDraw.SetActive(false);
        goBtSurrender.SetActive(false);
        goBtSendRed.SetActive(false);
        goBtRequestRed.SetActive(false);
        goBtViewSide.SetActive(false);
        goBtRecord.SetActive(false);
    }

    public void ClearUIAll()
    {
        // Resets everything, including player panels, chat, pin, menu, record panel, finding and
        // start-countdown overlays, and the viewer chat layout.
        ShowScore(false);
        if (uiGameRecord.gameObject.activeSelf) {
            uiGameRecord.Close();
        }
        ClearUI();
        uiMe.ClearUI();
        uiEnemy.ClearUI();
        uiViewerChat.ClearUI();
        uiPinChat.HidePinChat ();
        goMenu.SetActive(false);
        goChatNotify.SetActive (false);
        HideFindingMatch();
        // Hiding an active start countdown also calls AutoStartGame, so clearing the screen
        // mid-countdown sends that call.
        HideTimeStart();
        if (uiBubble.gameObject.activeSelf) {
            uiBubble.OnAnimHideDone ();
        }
        // The zoom button is only active for viewers, so the chat layout is reset only when a
        // viewer layout was set up.
        if (goButtonZoomIn.activeSelf) {
            HideChatViewer ();
            goButtonZoomIn.SetActive (false);
        }
    }

    private void CloseAllLayer()
    {
        LChat layerChat = VKLayerController.Instance.GetLayer <LChat>();
        if (layerChat != null) {
            layerChat.Close ();
        }
        LChatKeyboard layerChatKeyboard = VKLayerController.Instance.GetLayer <LChatKeyboard>();
        if (layerChatKeyboard != null) {
            layerChatKeyboard.Close ();
        }
        LRoomDetail layerRoomDetail = VKLayerController.Instance.GetLayer <LRoomDetail>();
        if (layerRoomDetail != null) {
            layerRoomDetail.Close ();
        }
        LInvite lInvite = VKLayerController.Instance.GetLayer <LInvite>();
        if (lInvite != null) {
            lInvite.Close ();
        }
    }

    /***********************************************************************************************************/

    public void ShowFindingMatch()
    {
        // Repeat calls while already shown do not restart the timer from zero.
        if (goFindingMatch.activeSelf) {
            return;
        }
        // The finding and start-countdown overlays exclude each other: each one hides the other
        // before showing.
        HideTimeStart();
        goFindingMatch.SetActive (true);
        vkFindingCount.SetSeconds (0);
        vkFindingCount.StartCountUp ();
    }

    public void HideFindingMatch()
    {
        if (goFindingMatch.activeSelf) {
            vkFindingCount.StopCountUp ();
            goFindingMatch.SetActive (false);
        }
    }

    /***********************************************************************************************************/

    public void ShowTimeStart(int time)
    {
        // A countdown already running is not reset by later calls.
        if (goStartCountDown.activeSelf)
        {
            return;
        }
        // Example: time 10 sets timeShowCanvas to 9 and counts down from 10.
        vkStartCountDown.timeShowCanvas = time - 1;
        HideFindingMatch ();
        goStartCountDown.SetActive (true);
        vkStartCountDown.SetSeconds (time);
        vkStartCountDown.StartCountDown ();
    }

    public void HideTimeStart()
    {
        if (goStartCountDown.activeSelf)
        {
            // Stopping the countdown by any path, including ShowFindingMatch and ClearUIAll,
            // reaches AutoStartGame.
            vkStartCountDown.StopCountDown ();
            goStartCountDown.SetActive (false);
            SfsChessManager.Instance.AutoStartGame();
        }
    }

    /***********************************************************************************************************/

    public void ShowGameOver(SfsPlayerAdd sfsPlayerMe, SfsPlayerAdd sfsPlayerEnemy, string strDesc)
    {
        HideEffectBlood();
        // Unlike ShowGameOverRecord, a live result can be closed and shared.
        btCloseGameOver.interactable = true;
        goGameOver.SetActive(true);
        goGameOverText.SetActive(true);
        goMenu.SetActive(false);
        goGameOverShare.SetActive (true);
        //player me
        uiMe.ShowGameOver(sfsPlayerMe.moneyAdd, sfsPlayerMe.eloAdd);
        uiMe.UpdatePlayerInfo (sfsPlayerMe.money, sfsPlayerMe.elo);
        //player enemy
        uiEnemy.ShowGameOver(sfsPlayerEnemy.moneyAdd, sfsPlayerEnemy.eloAdd);
        uiEnemy.UpdatePlayerInfo (sfsPlayerEnemy.money, sfsPlayerEnemy.elo);
        // The share button takes the description's place when there is no text, and sits 80 units
        // below it when there is.
        if (string.IsNullOrEmpty (strDesc)) {
            goGameOverDesc.SetActive (false);
            goGameOverShare.transform.localPosition = goGameOverDesc.transform.localPosition;
        } else {
            goGameOverDesc.SetActive (true);
            txtGameOverDesc.text = strDesc;
            goGameOverShare.transform.localPosition = goGameOverDesc.transform.localPosition + new Vector3 (0f, -80, 0f);
        }
        if (!SfsChessManager.Instance.IsViewer()) {
            ShowNativeAdsGameOver();
            if (SfsChessManager.Instance.IsGoldMatch ()) {
                // The free-gold button shows only for seated players in gold matches whose gold is
                // at most the configured minimum, with free gold and a video ad available.
                goGameOverBtFreeGold.SetActive (DatabaseManager._user.gold_money <= DatabaseManager._gameConfig.ads.minAdsGold && DatabaseManager._freeGold != null && DatabaseManager._freeGold.HasAdsGold () && VKAdsManager.Instance.IsHaveVideoAds ());
                // If the loss is bigger than the money left, the free-gold layer opens straight
                // away. Example: moneyAdd -500 with money 300 gives 500 > 300, so it opens.
                if (goGameOverBtFreeGold.activeSelf && sfsPlayerMe.moneyAdd < 0 && Mathf.Abs (sfsPlayerMe.moneyAdd) > sfsPlayerMe.money) {
                    VKLayerController.Instance.ShowLayer ("LFreeGold");
                }
            } else {
                goGameOverBtFreeGold.SetActive (false);
            }
        } else {
            goGameOverBtFreeGold.SetActive (false);
        }
    }

    public void ShowGameOverRecord(DGameLogPlayer sfsPlayerMe, DGameLogPlayer sfsPlayerEnemy, string strDesc)
    {
        HideEffectBlood();
        // A recorded result cannot be closed or shared from this panel, and no free-gold offer is
        // made.
        btCloseGameOver.interactable = false;
        goGameOver.SetActive(true);
        goGameOverText.SetActive(true);
        goMenu.SetActive(false);
        goGameOverShare.SetActive (false);
        //player me
        uiMe.ShowGameOver(sfsPlayerMe.moneyAdd, sfsPlayerMe.eloAdd);
        uiMe.UpdatePlayerInfo (sfsPlayerMe.money, sfsPlayerMe.elo);
        //player enemy
        uiEnemy.ShowGameOver(sfsPlayerEnemy.moneyAdd, sfsPlayerEnemy.eloAdd);
        uiEnemy.UpdatePlayerInfo (sfsPlayerEnemy.money, sfsPlayerEnemy.elo);

        if (string.IsNullOrEmpty (strDesc)) {
            goGameOverDesc.SetActive (false);
        } else {
            goGameOverDesc.SetActive (true);
            txtGameOverDesc.text = strDesc;
        }
        goGameOverBtFreeGold.SetActive (false);
    }

    public void HideGameOver()
    {
        goGameOver.SetActive(false);
        goGameOverBtFreeGold.SetActive (false);
        HideNativeAdsGameOver();
        // State is cleared after hiding the panel, so ShowStart no longer sees it and can show the
        // start prompt if the enemy is ready.
        SfsChessManager.Instance.ClearAfterGameOver ();
        if (SfsChessManager.Instance.isEnemyReady) {
            ShowStart();
        }
    }

    public bool IsShowGameOver()
    {
        return goGameOver.activeSelf;
    }

    public void ShowNativeAdsGameOver()
    {
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative (adNativeUIGameOver);
        }
    }

    public void HideNativeAdsGameOver()
    {
        // Both ad hide methods check that the ad object is active, so calling them when nothing is
        // shown does nothing.
        if (adNativeUIGameOver.gameObject.activeSelf) {
            adNativeUIGameOver.HideAds ();
            adNativeUIGameOver.gameObject.SetActive (false);
        }
    }

    public void ShowNativeAdsChat()
    {
        // Each call starts a new coroutine and keeps only the newest handle for HideNativeAdsChat
        // to stop.
        ieWaitLoadNativeAdsChat = IEShowNativeAdsChat ();
        StartCoroutine (ieWaitLoadNativeAdsChat);
    }

    public void HideNativeAdsChat()
    {
        // Stopping the pending coroutine keeps a delayed chat ad from appearing after the chat is
        // hidden.
        if (ieWaitLoadNativeAdsChat != null) {
            StopCoroutine (ieWaitLoadNativeAdsChat);
            ieWaitLoadNativeAdsChat = null;
        }
        if (adNativeUIChat.gameObject.activeSelf) {
            adNativeUIChat.HideAds ();
            adNativeUIChat.gameObject.SetActive (false);
        }
    }

    public IEnumerator IEShowNativeAdsChat()
    {
        // Waits five end-of-frame points before checking for an ad, so the chat layout change can
        // play first.
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame ();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (VKAdsManager.Instance.IsHaveNativeAds()) {
            VKAdsManager.Instance.ShowAdNative (adNativeUIChat);
        }
    }

    /***********************************************************************************************************/

    public void LoadRoomBet(long roomBet, int roomId)
    {
        // Both the compact and the viewer-layout labels get the same text, formatted with ","
        // separators.
        txtRoomBet.text = VKCommon.ConvertStringMoney (roomBet, ",");
        txtRoomBet2.text = txtRoomBet.text;

        txtRoomId.text = VKLanguage.GetI2LanguageTranslation("ROOM") + ": " + roomId.ToString();
        
        txtRoomId2.text = txtRoomId.text;
    }

    /***********************************************************************************************************/

    public void UpdateViewer(int viewer)
    {
        // Any exception while setting the labels is swallowed, and the old text remains.
        try{
            txtViewer.text = viewer.ToString ();
            txtViewer2.text = txtViewer.text;
        } catch {
        }
    }

    public void ShowScore(bool isTournament)
    {
    }

    public void UpdateScore(SfsRoomDetail roomDetail)
    {
        // Scores start at 0, so a player missing from the room detail shows 0. The "0.#" format
        // gives "1.5" for 1.5 and "2" for 2.
        uiMe.txtScore.text = 0 + "";
        uiEnemy.txtScore.text = 0 + "";
        if (uiMe.player != null) {
            SfsPlayerInfo playerMe = roomDetail.GetPlayerById (uiMe.player.uid);
            if (playerMe != null) {
                uiMe.txtScore.text = playerMe.GetScore ().ToString ("0.#");
            }
        }
        if (uiEnemy.player != null) {
            SfsPlayerInfo playerEnemy = roomDetail.GetPlayerById (uiEnemy.player.uid);
            if (playerEnemy != null) {
                uiEnemy.txtScore.text = playerEnemy.GetScore ().ToString ("0.#");
            }
        }
    }

    public void ShowChatNotify()
    {
        // The unread marker is only useful while the viewer chat panel is hidden.
        goChatNotify.SetActive (!uiViewerChat.gameObject.activeSelf);
    }

    public void HideChatNotify()
    {
        goChatNotify.SetActive (false);
    }

    public void ShowChat(SfsMessage sfsMsg)
    {
        // With bubbles off nothing shows. A message from a seated player appears at that player's
        // seat; any other sender, such as a viewer, gets the floating bubble.
        if (DatabaseManager._setting.bubbleOn && sfsMsg != null) {
            UILGamePlayPlayer uiPlayer = null;
            if (uiMe.player != null && uiMe.player.uid.Equals (sfsMsg.userId)) {
                uiPlayer = uiMe;
            } else if (uiEnemy.player != null && uiEnemy.player.uid.Equals (sfsMsg.userId)) {
                uiPlayer = uiEnemy;
            }
            if (uiPlayer != null) {
                uiPlayer.ShowChat (sfsMsg.message);
            } else {
                AddBubble (sfsMsg);
            }
        }
    }

    public void InitChatViewer(bool isViewer)
    {
        // The animator is enabled in both branches. Viewers get the zoom button and their last
        // show/hide chat choice back; players always get the hidden layout.
        if (isViewer) {
            goButtonZoomIn.SetActive (true);
            animViewer.enabled = true;
            if (isShowChatViewer == true) {
                ShowChatViewer ();
            } else {
                HideChatViewer ();
            }
        } else {
            goButtonZoomIn.SetActive (false);
            animViewer.enabled = true;
            HideChatViewer ();
        }
    }

    public void ShowChatViewer()
    {
        // Narrow screens (ratio under 1.5) use the iPad layout and get no chat ad; wider screens
        // also start the delayed chat ad.
        if (VKLayerController.Instance.screenRatio < 1.5f) {
            animViewer.SetTrigger ("showChatIpad");
        } else {
            animViewer.SetTrigger ("showChat");
            ShowNativeAdsChat ();
        }
        ShowHideUIViewer (true);
    }

    public void HideChatViewer()
    {
        animViewer.SetTrigger ("normal");
        HideNativeAdsChat ();
        ShowHideUIViewer (false);
    }

    private void ShowHideUIViewer(bool isShow)
    {
        //Update RECT userinfo page view
        if (isShow) {
            uiMe.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleCenter;
            uiMe.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2 (0.5f, 0.5f);
            uiEnemy.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleCenter;
            uiEnemy.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2 (0.5f, 0.5f);

            RectTransform rectTransUiMeBlueTick =  uiMe.uiPlayerInfo.goTickBlue.GetComponent <RectTransform> ();
            rectTransUiMeBlueTick.anchorMax = new Vector2 (0.5f, 0.5f);
            rectTransUiMeBlueTick.anchorMin = new Vector2 (0.5f, 0.5f);
            rectTransUiMeBlueTick.anchoredPosition = new Vector2 (0f, -23f);

            RectTransform rectTransUiEnemyBlueTick = uiEnemy.uiPlayerInfo.goTickBlue.GetComponent <RectTransform> ();
            rectTransUiEnemyBlueTick.anchorMax = new Vector2 (0.5f, 0.5f);
            rectTransUiEnemyBlueTick.anchorMin = new Vector2 (0.5f, 0.5f);
            rectTransUiEnemyBlueTick.anchoredPosition = new Vector2 (0f, 23f);
        } else {
            uiMe.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleLeft;
            uiMe.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2 (0f, 0.5f);
            uiEnemy.uiPlayerInfo.txtName.alignment = TextAnchor.MiddleLeft;
            uiEnemy.uiPlayerInfo.txtName.rectTransform.pivot = new Vector2 (0f, 0.5f);

            RectTransform rectTransUiMeBlueTick =  uiMe.uiPlayerInfo.goTickBlue.GetComponent <RectTransform> ();
            rectTransUiMeBlueTick.anchorMax = new Vector2 (1f, 0.5f);
            rectTransUiMeBlueTick.anchorMin = new Vector2 (1f, 0.5f);
            rectTransUiMeBlueTick.anchoredPosition = new Vector2 (18f, 0f);

            RectTransform rectTransUiEnemyBlueTick = uiEnemy.uiPlayerInfo.goTickBlue.GetComponent <RectTransform> ();
            rectTransUiEnemyBlueTick.anchorMax = new Vector2 (1f, 0.5f);
            rectTransUiEnemyBlueTick.anchorMin = new Vector2 (1f, 0.5f);
            rectTransUiEnemyBlueTick.anchoredPosition = new Vector2 (18f, 0f);
        }
    }

    public void FirstLoadChatViewer()
    {
        uiViewerChat.LoadMessageInGame();
    }

    public void AddChatViewer(SfsMessage sfsMsg)
    {
        // Messages are added in both cases, with the flag telling the panel whether it is visible.
        // A bubble appears only when the panel is hidden and bubbles are on.
        if (uiViewerChat.gameObject.activeSelf) {
            uiViewerChat.AddMessage (sfsMsg, true);
        } else {
            uiViewerChat.AddMessage (sfsMsg, false);
            if (DatabaseManager._setting.bubbleOn) {
                AddBubble (sfsMsg);
            }
        }
    }

    public void AddBubble(SfsMessage sfsMsg)
    {
        if (sfsMsg != null) {
            uiBubble.LoadMessage (sfsMsg);
        }
    }

    public void ShowUIEvalScore()
    {

        // Uses the same screen-ratio split as ShowChatViewer, but with the timeline triggers and
        // no ad.
        if (VKLayerController.Instance.screenRatio < 1.5f)
        {
            animViewer.SetTrigger("showTimelineIpad");
        }
        else
        {
            animViewer.SetTrigger("showTimeline");
        }
        ShowHideUIViewer(true);
    }

    public void HideUIEvalScore()
    {
        animViewer.SetTrigger("normal");
        ShowHideUIViewer(false);
    }

    public void EvalScoreLoadItem()
    {
        // Returns early while the button is hidden, so the cached bag entry and label keep their
        // previous values.
        if (!goBtEvalScore.activeSelf)
        {
            return;
        }
        bagEvalScore = DatabaseManager.Instance.GetBagItemContain(ProductType.CARD, "callania.tuongky.evalscore");
        // The label is the owned count over one. Example: 2 cards give "2/1", none gives "0/1",
        // and ButtonEvalScoreClickListener checks for that text.
        txtEvalScore.text = (bagEvalScore != null ? bagEvalScore.GetNumber() : 0) + "/1";
    }

    public void EvalScoreCloseAndClear()
    {
        uiEvalScore.Close();
        uiEvalScore.EvalScoreClear();
        // Closing the eval-score panel brings back the viewer chat and records that choice in the
        // static flag.
        ShowChatViewer();
        isShowChatViewer = true;
    }

    public void LoadPinChat(string pinMessage)
    {
        if (string.IsNullOrEmpty (pinMessage)) {
            uiPinChat.HidePinChat ();
        } else {
            // While the chat ad is visible the pin is left unchanged; an empty message still hides
            // it.
            if (!adNativeUIChat.gameObject.activeSelf) {
                string[] arrPinMsg = pinMessage.Split (new string[] { "@大公@" }, StringSplitOptions.None);
                // The message must split into exactly two parts on the separator, which are passed
                // to the pin view as its two arguments; any other shape hides the pin.
                if (arrPinMsg == null || arrPinMsg.Length != 2) {
                    uiPinChat.HidePinChat ();
                } else {
                    uiPinChat.ShowPinChat (arrPinMsg [0], arrPinMsg [1]);
                }
            }
        }
    }
}
