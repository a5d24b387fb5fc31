using System.Collections.Generic;
using System.Linq;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using Xunit;

/// <summary>A game room's side jobs, from the program's start through the handlers a click calls, the game server's
/// answers pushed into the SmartFox stand-in: spectators, the room's detail, invitations, reconnect, level up and
/// the score evaluation.</summary>
public class RoomTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    const string Me = "1001";

    static SFSObject Info(string name, int elo)
    {
        var info = new SFSObject();
        info.PutUtfString("userName", name);
        info.PutUtfString("displayName", "Ky" + name);
        info.PutUtfString("avatar", "avatar_1");
        info.PutLong("money", 20000);
        info.PutInt("elo", elo);
        return info;
    }

    /// <summary>Another player of the game server, logged in, in that room (as a spectator or a player).</summary>
    static User Other(string name, int elo, Room room = null, bool spectator = false)
    {
        lock (SmartFoxServer.Accounts) SmartFoxServer.Accounts[name] = Info(name, elo);
        User user = SmartFoxServer.Login(name);
        if (room != null) SmartFoxServer.JoinRoom(user, room, spectator);
        return user;
    }

    /// <summary>A game room of the lobby, its detail holding its players as the game server keeps them.</summary>
    static Room GameRoom(params string[] players) { return LockedRoom("", players); }

    static Room LockedRoom(string password, params string[] players)
    {
        SFSObject details = new SfsRoomConfig { roomName = "ban" + players.Length, roomBet = 1000, gameTime = 900, turnTime = 120 }.GetSfsObject();
        var settings = new RoomSettings("ban" + players.Length) { GroupId = "games", IsGame = true, MaxUsers = 2, MaxSpectators = 10, Password = password };
        return ServerRoom(settings, details, players.Select(p => Other(p, 1200)).ToArray());
    }

    static void Answer(string command, SFSObject answer, Room room = null)
    {
        answer.PutUtfString("command", command);
        SmartFoxServer.SendExtensionResponse(command, answer, room);
    }

    static LGamePlay Game { get { return VKLayerController.Instance.GetLayer<LGamePlay>(); } }

    /// <summary>From the main menu to the lobby's rooms of the player's level, its first-visit rule closed.</summary>
    static TabLLobbyRoom OpenLobbyRooms()
    {
        VKLayerController.Instance.GetLayer<LMainMenu>().BtCoTuongClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LLobby"), 300));
        LLobby lobby = VKLayerController.Instance.GetLayer<LLobby>();
        lobby.tabChoice.BtRoom1ClickListener();
        PlayerLoop.RunFrames(3);
        VKLayerController.Instance.GetLayer<LTournamentRule>().BtBackClickListener();
        PlayerLoop.RunFrames(3);
        return lobby.tabRoom;
    }

    /// <summary>The lobby's "join room" with the room's number typed in; then the game server seats the players.</summary>
    static void JoinRoom(Room room, SFSObject gameDetails = null)
    {
        TabLLobbyRoom rooms = OpenLobbyRooms();
        rooms.OnDropDownPlayNowChange(rooms.dropPlayNow.captionText);
        LLobbyPopup popup = VKLayerController.Instance.GetLayer<LLobbyPopup>();
        popup.inpJoinRoomID.text = room.Id.ToString();
        popup.BtJoinRoomClickListener();
        Seat(room, gameDetails);
    }

    /// <summary>The lobby's "create room" at its first bet; then the game server seats the player.</summary>
    static Room CreateRoom()
    {
        TabLLobbyRoom rooms = OpenLobbyRooms();
        rooms.dropCreate.value = 1;
        rooms.OnDropDownCreateChange(rooms.dropCreate.captionText);
        Room room = SmartFoxServer.Rooms.Last();
        Seat(room, null);
        return room;
    }

    /// <summary>Once the game shows, the game server puts the room's players in its detail and answers the playing
    /// info, the first player the room's master and red, a game in progress when given.</summary>
    static void Seat(Room room, SFSObject gameDetails)
    {
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LGamePlay"), 300));
        SFSObject details = (SFSObject)room.GetVariable("roomDetails").GetSFSObjectValue();
        List<User> players = room.PlayerList;
        for (int i = 0; i < players.Count; i++)
        {
            lock (SmartFoxServer.Accounts) details.PutSFSObject("player" + (i + 1), SmartFoxServer.Accounts[players[i].Name]);
        }
        var playing = new SFSObject();
        playing.PutUtfString("roomMaster", players[0].Name);
        playing.PutUtfString("redPlayer", players[0].Name);
        if (gameDetails != null) playing.PutSFSObject("gameDetails", gameDetails);
        Answer("getPlayingInfo", playing, room);
        PlayerLoop.RunFrames(10);
    }

    [Fact]
    public void ViewersWithNoSpectatorIsEmptyThenListsTheSpectatorsWithTheirElo()
    {
        Room room = GameRoom("2001");
        StartSignedIn(server);
        JoinRoom(room);
        // The ping to the game server on this machine earns the best of the signal bars.
        Assert.Equal(new[] { true, false, false, false }, Game.vkWifi.goLevels.Select(g => g.activeSelf));

        Game.ButtonViewerClickListener();
        PlayerLoop.RunFrames(2);
        Assert.Equal("50_PopupContents/GP_VIEWER_EMPTY", VKNotifyController.Instance.txtNotify.text);

        Other("3001", 1350, room, true);
        Other("3002", 1650, room, true);
        Game.ButtonViewerClickListener();
        PlayerLoop.RunFrames(3);
        LViewer viewer = VKLayerController.Instance.GetLayer<LViewer>();
        var rows = viewer.GetComponentsInChildren<UILViewerItem>().Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(new[] { "1350", "1650" }, rows.Select(r => r.uiPlayerInfo.txtElo.text));
    }

    [Fact]
    public void RoomDetailLogListsWhoEnteredAndLeft()
    {
        Room room = GameRoom("2001");
        StartSignedIn(server);
        JoinRoom(room);

        Game.ButtonRoomInfoClickListener();
        LRoomDetail detail = VKLayerController.Instance.GetLayer<LRoomDetail>();
        detail.BtLogClickListener();
        Assert.Contains(SmartFoxServer.Requests, r => r is ExtensionRequest e && e.Command == "getLogUserEnterExit" && e.Room == room);
        var logs = new SFSArray();
        foreach (var (name, action) in new[] { ("Ky2001", "Enter"), ("Ky3001", "Enter"), ("Ky3001", "Exit") })
        {
            var log = new SFSObject();
            log.PutUtfString("displayName", name);
            log.PutUtfString("action", action);
            log.PutLong("time", 1700000000000);
            logs.AddSFSObject(log);
        }
        var answer = new SFSObject();
        answer.PutSFSArray("logs", logs);
        Answer("getLogUserEnterExit", answer, room);
        PlayerLoop.RunFrames(3);

        var rows = detail.vkScrollLog.GetComponentsInChildren<UILRoomDetailLogItem>().Where(r => r.gameObject.activeSelf).ToList();
        Assert.Equal(3, rows.Count);
        Assert.EndsWith("Ky3001 <color=" + VKCommon.HEX_RED_LIGHT + ">LOG_EXIT_ROOM</color>", rows[2].txtLog.text);
        Assert.False(detail.goLogEmpty.activeSelf);
    }

    /// <summary>Another player in the lobby, on a screen of the lobby.</summary>
    static void InLobby(string name, string position, long money)
    {
        User user = Other(name, 1200, SmartFoxServer.Rooms[0]);
        SFSObject info;
        lock (SmartFoxServer.Accounts) info = SmartFoxServer.Accounts[name];
        info.PutLong("money", money);
        SmartFoxServer.SetUserVariables(user, new List<UserVariable> { new SFSUserVariable("position", position) });
    }

    [Fact]
    public void InviteAllSendsToThePlayersOfTheLobbyScreenWhoCanPay()
    {
        StartSignedIn(server);
        Room room = CreateRoom();
        InLobby("4001", "LLobbyRoom1", 20000);
        InLobby("4002", "LLobbyRoom2", 20000);
        InLobby("4003", "LLobbyRoom1", 500);
        InLobby("4004", "LLobbyRoom1", 9000);

        Game.ButtonInviteClickListener(false);
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LInvite"), 100));
        LInvite invite = VKLayerController.Instance.GetLayer<LInvite>();
        Assert.Equal(2, invite.GetComponentsInChildren<UILInviteItem>().Count(r => r.gameObject.activeSelf));
        invite.BtInviteAllClickListener();

        InviteUsersRequest sent = SmartFoxServer.Requests.OfType<InviteUsersRequest>().Single();
        Assert.Equal(new[] { "4001", "4004" }, sent.InvitedUsers.Cast<User>().Select(u => u.Name).OrderBy(n => n));
        Assert.Equal(room.Id, sent.Params.GetInt("roomId"));
    }

    [Fact]
    public void InviteReceivedInTheLobbyAndAcceptedJoinsThatRoomWithItsPassword()
    {
        Room room = LockedRoom("123", "2001");
        StartSignedIn(server);
        OpenLobbyRooms();

        SFSObject invite = Info("2001", 1300);
        invite.PutUtfString("command", "invite");
        invite.PutInt("roomId", room.Id);
        invite.PutLong("roomBet", 1000);
        invite.PutUtfString("password", "123");
        SmartFox client = SfsChessManager.Instance._sfs;
        client.Dispatch(new Sfs2X.Core.SFSEvent(Sfs2X.Core.SFSEvent.INVITATION, new Dictionary<string, object>
            { { "invitation", new Sfs2X.Entities.Invitation.Invitation(SmartFoxServer.GetUser("2001"), client.MySelf, 15, invite) } }));
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LInviteLobby"), 100));
        LInviteLobby popup = VKLayerController.Instance.GetLayer<LInviteLobby>();
        Assert.Equal("2001", popup.txtUserId.text);
        popup.BtOkClickListener();

        Seat(room, null);
        Assert.Contains(client.MySelf, room.PlayerList);
        Assert.Equal("123", SmartFoxServer.Requests.OfType<JoinRoomRequest>().Last().Password);
        Assert.Equal("2001", Game.uiEnemy.player.uid);
    }

    /// <summary>A game in progress as the game server sends it: the board after these moves from the start, red to
    /// play after an even number of them.</summary>
    static SFSObject GameInProgress(string[] moves, params string[] players)
    {
        char[,] board = ThisGameManager.GetCharBoardFromFen(ThisGameManager.ConvertFENMovesToFEN(ThisGameManager.FEN_START + " moves " + string.Join(" ", moves))[0]);
        var pieces = new SFSArray();
        for (int r = 0; r < 10; r++)
            for (int c = 0; c < 9; c++)
                if (board[r, c] != ' ')
                    pieces.AddSFSObject(new SfsPiece { col = c, row = 9 - r, isRed = char.IsUpper(board[r, c]), rank = ChessBase.GetServerStringTypeByFEN(board[r, c]) }.GetSFSObject());
        var details = new SFSObject();
        details.PutSFSArray("pieces", pieces);
        details.PutBool("isRedTurn", moves.Length % 2 == 0);
        details.PutInt("moveCount", moves.Length);
        var list = new SFSArray();
        foreach (string p in players) lock (SmartFoxServer.Accounts) list.AddSFSObject(SmartFoxServer.Accounts[p]);
        var game = new SFSObject();
        game.PutSFSObject("boardDetails", details);
        game.PutSFSArray("playerList", list);
        game.PutUtfString("currentTurn", players[moves.Length % 2]);
        game.PutInt("turnTime", 10);
        game.PutInt("gameTime", 900);
        return game;
    }

    [Fact]
    public void EvalScoreOfAWatchedGameIsComputedDrawnAndAPositionSelectedLoadsItsBoard()
    {
        string[] moves = { "h2e2", "h9g7", "e2e6" };
        Room room = GameRoom("2001", "2002");
        StartSignedIn(server);
        JoinRoom(room, GameInProgress(moves, "2001", "2002"));
        Assert.Equal("3/1", Game.txtEvalScore.text);

        Game.ButtonEvalScoreClickListener();
        Assert.True(PlayerLoop.RunUntil(() => SmartFoxServer.Requests.Any(r => r is ExtensionRequest e && e.Command == "getGameLog"), 300));
        Assert.Equal("0/1", Game.txtEvalScore.text);
        string log = "{\"actions\":[{\"time\":1,\"guserid\":\"2001\",\"action\":\"STAR\",\"actionObj\":{\"startPlayer\":["
            + "{\"userid\":\"2001\",\"displayName\":\"Ky2001\",\"isRedSide\":true},{\"userid\":\"2002\",\"displayName\":\"Ky2002\",\"isRedSide\":false}]}}";
        foreach (string m in moves)
        {
            log += ",{\"time\":2,\"guserid\":\"2001\",\"action\":\"MOVE\",\"actionObj\":{\"moveP\":{\"col\":" + (m[0] - 'a') + ",\"row\":" + m[1]
                + "},\"targetP\":{\"rank\":\"NONE\"},\"toC\":" + (m[2] - 'a') + ",\"toR\":" + m[3] + "}}";
        }
        var answer = new SFSObject();
        answer.PutByteArray("data", new ByteArray(System.Text.Encoding.UTF8.GetBytes(log + "]}")));
        Answer("getGameLog", answer, room);
        UILGamePlayScore chart = Game.uiEvalScore._score;
        Assert.True(PlayerLoop.RunUntil(() => chart.vkLineRedChart.points.Count == 3, 300));

        GameServer.Request eval = server.server.requests.Single(r => r.path == "/api/aiEvalScore");
        Assert.Contains("moves%20h2e2%20h9g7%20e2e6", eval.body);
        Assert.True(chart.IsActive());
        Assert.Equal(new[] { 0f, 0f }, chart.vkLineRedChart.points.Take(2).Select(p => p.y));
        Assert.True(chart.vkLineRedChart.points[2].y > 0);
        Assert.Equal("-2", chart.txtScores[3].text);

        // The last move took a pawn where the cannon on b2 could take a knight: the best move's arrow, and a rating.
        UILGamePlayScoreManager score = Game.uiEvalScore;
        ChessLessonArrow arrow = score.chessArrowPool.GetComponentInChildren<ChessLessonArrow>();
        TableItem from = GamePlayManager.Instance.GetTableItem(1, 2), to = GamePlayManager.Instance.GetTableItem(1, 9);
        Assert.Equal(from.transform.position, arrow.transform.position);
        Assert.Equal(Vector3.Distance(from.transform.localPosition, to.transform.localPosition), arrow.rectArrow3.sizeDelta.y);
        Assert.False(score.goScoreBest.activeSelf);
        Assert.True(score.goScoreStatus.activeSelf);
        Assert.Equal(score.cScoreStatus[2], score.imgScoreStatus.color);
        Assert.EndsWith("GOOD", score.txtScoreStatus.text);

        chart.SelectDot(new Vector3(chart.vkLineRedChart.points[0].x, 0, 0));
        var pieces = GamePlayManager.Instance.GetListSfsPieces();
        Assert.Contains(pieces, p => p.col == 4 && p.row == 2 && p.isRed && p.rank == "CANNON");
        Assert.Contains(pieces, p => p.col == 4 && p.row == 6 && !p.isRed && p.rank == "PAWN");
    }

    static SFSObject Result(string name, int elo, int eloAdd)
    {
        var result = new SFSObject();
        result.PutUtfString("userName", name);
        result.PutUtfString("money", "20000");
        result.PutUtfString("moneyAdd", "0");
        result.PutUtfString("elo", elo.ToString());
        result.PutUtfString("eloAdd", eloAdd.ToString());
        return result;
    }

    [Fact]
    public void GameOverTakingEloAcrossABandOpensLevelUpFromOneRankToTheNext()
    {
        Room room = GameRoom("2001");
        StartSignedIn(server);
        JoinRoom(room, GameInProgress(new[] { "h2e2" }, "2001", Me));

        var results = new SFSArray();
        results.AddSFSObject(Result(Me, 1310, 110));
        results.AddSFSObject(Result("2001", 1090, -110));
        var gameOver = new SFSObject();
        gameOver.PutUtfString("winner", Me);
        gameOver.PutUtfString("winType", "RESIGN");
        gameOver.PutUtfString("vanId", "900001");
        gameOver.PutSFSArray("userList", results);
        Answer("gameOver", gameOver, room);
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LLevelUp"), 300));

        LLevelUp levelUp = VKLayerController.Instance.GetLayer<LLevelUp>();
        Assert.True(levelUp.goLevelUps[0].activeSelf);
        Assert.False(levelUp.goLevelDowns[0].activeSelf);
        Assert.Equal("6_Ranks/RANK_1_2", levelUp.txtLevelBefore.text);
        Assert.Equal("6_Ranks/RANK_2_3", levelUp.txtLevelNew.text);
        Assert.Equal(1310, DatabaseManager._user.elo);
    }

    [Fact]
    public void ReconnectRejoinsTheUnfinishedGameAndItsBoardIsBack()
    {
        string[] moves = { "h2e2" };
        Room room = GameRoom("2001");
        StartSignedIn(server);
        JoinRoom(room, GameInProgress(moves, "2001", Me));
        Assert.True(VKLayerController.Instance.IsLayerExisted("LLobby"));

        SfsChessManager.Instance._sfs.Dispatch(new Sfs2X.Core.SFSEvent(Sfs2X.Core.SFSEvent.CONNECTION_LOST, new Dictionary<string, object> { { "reason", "idle" } }));
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LPopup"), 100));
        LPopup disconnected = VKLayerController.Instance.GetLayer<LPopup>();
        Assert.Equal("50_PopupContents/SYS_ERROR_DISCONNECT", disconnected.txtContent.text);
        disconnected.BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => SmartFoxServer.Requests.OfType<ExtensionRequest>().Count(e => e.Command == "reconnectUser") == 2, 600));
        Assert.True(VKLayerController.Instance.IsLayerExisted("LReconnect"));
        Assert.DoesNotContain(SfsChessManager.Instance._sfs.MySelf, room.UserList);

        var reconnect = new SFSObject();
        reconnect.PutInt("roomId", room.Id);
        var answer = new SFSObject();
        answer.PutSFSObject("result", reconnect);
        Answer("reconnectUser", answer);
        Seat(room, GameInProgress(moves, "2001", Me));
        PlayerLoop.RunFrames(60);

        Assert.False(VKLayerController.Instance.IsLayerExisted("LReconnect"));
        Assert.Contains(SfsChessManager.Instance._sfs.MySelf, room.PlayerList);
        Assert.Contains(GamePlayManager.Instance.GetListSfsPieces(), p => p.col == 4 && p.row == 2 && p.isRed && p.rank == "CANNON");
    }

    [Fact]
    public void EvalScorePackagesListTheShopsPacksWithTheUsersGao()
    {
        Room room = GameRoom("2001", "2002");
        StartSignedIn(server);
        JoinRoom(room);

        Game.ButtonEvalScorePackageClickListener();
        LEvalScorePackage packages = VKLayerController.Instance.GetLayer<LEvalScorePackage>();
        Assert.True(PlayerLoop.RunUntil(() => packages.txtGaoCallania.text == "100.000", 300));
        Assert.Equal(new[] { "x5", "x10" }, packages.uiPacks.Select(p => p.txtReward.text));
        Assert.Equal(new[] { false, true }, packages.uiPacks.Select(p => p.isBuyByGold));
    }
}
