using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using Sfs2X.Util;
using UnityEngine;
using VKSdk.Notify;
using VKSdk.UI;
using Xunit;

/// <summary>The online match and the room's chat: the user (1001, a guest) joins the opponent's room (1002) from the lobby,
/// and the game server's answers are pushed into the SmartFox stand-in.</summary>
public class MatchTests : GameTest
{
    readonly TestServer server = new TestServer();
    Room room;

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    static SFSObject Player(string userName)
    {
        SFSObject sfo = new SFSObject();
        sfo.PutUtfString("userName", userName);
        sfo.PutUtfString("displayName", "Khach" + userName);
        sfo.PutInt("elo", 1200);
        sfo.PutLong("money", 20000);
        return sfo;
    }

    /// <summary>From the main menu (after what the user does there first) to the lobby's room tab, then the room joined by its id;
    /// the server has seated the user as player 2.</summary>
    LGamePlay JoinGame(bool isCoUp, Action onMainMenu = null)
    {
        StartSignedIn(server);
        onMainMenu?.Invoke();
        SFSObject details = new SfsRoomConfig { roomName = "ban1", roomBet = 1000, gameTime = 600, turnTime = 60, isCoUp = isCoUp }.GetSfsObject();
        details.PutSFSObject("player1", Player("1002"));
        room = ServerRoom(new RoomSettings("ban1") { GroupId = "games", IsGame = true, MaxUsers = 2 }, details, SmartFoxServer.Login("1002"));

        LMainMenu menu = VKLayerController.Instance.GetLayer<LMainMenu>();
        if (isCoUp) menu.BtCoUpClickListener(); else menu.BtCoTuongClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LLobby"), 600));
        LLobby lobby = VKLayerController.Instance.GetLayer<LLobby>();
        if (!isCoUp) lobby.tabChoice.BtRoomGoldClickListener();
        lobby.tabRoom.BtJoinRoomClickListener();
        LLobbyPopup popup = VKLayerController.Instance.GetLayer<LLobbyPopup>();
        popup.inpJoinRoomID.text = room.Id.ToString();
        popup.BtJoinRoomClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LGamePlay"), 600));
        details.PutSFSObject("player2", Player("1001"));
        return VKLayerController.Instance.GetLayer<LGamePlay>();
    }

    void Push(string command, params (string key, object value)[] values)
    {
        SFSObject sfo = new SFSObject();
        sfo.PutUtfString("command", command);
        foreach (var (key, value) in values)
        {
            if (value is int i) sfo.PutInt(key, i);
            else if (value is bool b) sfo.PutBool(key, b);
            else if (value is ISFSObject o) sfo.PutSFSObject(key, o);
            else if (value is ISFSArray a) sfo.PutSFSArray(key, a);
            else if (value is ByteArray d) sfo.PutByteArray(key, d);
            else sfo.PutUtfString(key, (string)value);
        }
        SmartFoxServer.SendExtensionResponse(command, sfo, room);
        PlayerLoop.RunFrames(10);
    }

    /// <summary>A move as the server sends it to the room (in red's coordinates), then whose turn it is.</summary>
    void PushMove(string userName, int fromCol, int fromRow, int toCol, int toRow, string turnAfter, SfsPiece pieceFrom = null)
    {
        var move = new List<(string, object)> { ("userName", userName), ("fromCol", fromCol), ("fromRow", fromRow), ("toCol", toCol), ("toRow", toRow), ("isCheck", false) };
        if (pieceFrom != null) move.Add(("pieceFrom", pieceFrom.GetSFSObject()));
        Push("move", move.ToArray());
        Push("updateCurrentTurn", ("currentTurn", turnAfter), ("turnTime", 60), ("gameTime", 600));
    }

    static TableItem Item(int x, int y) { return GamePlayManager.Instance.GetTableItem(x, y); }

    static ExtensionRequest LastSent(string command)
    {
        return SmartFoxServer.Requests.OfType<ExtensionRequest>().LastOrDefault(r => r.Command == command);
    }

    [Fact]
    public void OneWholeGamePlayedAsBlackUpdatesGoldAndElo()
    {
        LGamePlay game = JoinGame(false);
        Push("getPlayingInfo", ("roomMaster", "1002"), ("redPlayer", "1002"));
        Push("startGame");
        Push("updateCurrentTurn", ("currentTurn", "1002"), ("turnTime", 60), ("gameTime", 600));
        // Red's cannon to the centre, in the server's coordinates; black sees it come from 7,7 to 4,7.
        PushMove("1002", 1, 2, 4, 2, "1001");
        Assert.Equal(ChessType.CANNON, Item(4, 7).chess.type);
        Assert.False(Item(7, 7).HasChess());

        Item(4, 7).ItemClickListener();
        Assert.Null(GamePlayManager.Instance.chessSelected);
        Item(1, 2).ItemClickListener();
        Assert.Equal("0,2 1,1 1,3 1,4 1,5 1,6 1,9 2,2 3,2 4,2 5,2 6,2", string.Join(" ",
            GamePlayManager.Instance.chessSelected.itemCanMoves.Select(a => a.x + "," + a.y).OrderBy(a => a)));
        Assert.True(Item(1, 9).imgCanAttackEffect.gameObject.activeSelf);
        Item(1, 9).ItemClickListener();
        ExtensionRequest move = LastSent("move");
        Assert.Equal(new[] { 7, 7, 7, 0 }, new[] { move.Params.GetInt("fromCol"), move.Params.GetInt("fromRow"), move.Params.GetInt("toCol"), move.Params.GetInt("toRow") });
        PushMove("1001", 7, 7, 7, 0, "1002");
        Assert.Equal(ChessPlayer.BLACK, Item(1, 9).chess.player);
        Assert.Equal(ChessType.KNIGHT, GamePlayManager.Instance.booties.Single(a => a.gameObject.activeSelf).type);

        SFSArray users = new SFSArray();
        foreach (string[] u in new[] { new[] { "1001", "51000", "1000", "1216", "16" }, new[] { "1002", "19000", "-1000", "1184", "-16" } })
        {
            SFSObject sfo = new SFSObject();
            sfo.PutUtfString("userName", u[0]);
            sfo.PutUtfString("money", u[1]);
            sfo.PutUtfString("moneyAdd", u[2]);
            sfo.PutUtfString("elo", u[3]);
            sfo.PutUtfString("eloAdd", u[4]);
            users.AddSFSObject(sfo);
        }
        Push("gameOver", ("userList", users), ("winner", "1001"), ("winType", "NORMAL_WIN"), ("vanId", "900001"));
        Assert.True(PlayerLoop.RunUntil(() => game.goGameOver.activeSelf, 200));
        Assert.Equal(51000, DatabaseManager._user.gold_money);
        Assert.Equal(1216, DatabaseManager._user.elo);

        // Leaving the room after the game closes it without asking the room's state again.
        game.ButtonExitRoomClickListener();
        PlayerLoop.RunFrames(10);
        Assert.False(VKLayerController.Instance.IsLayerExisted("LGamePlay"));
        Assert.Single(SmartFoxServer.Requests.OfType<ExtensionRequest>(), r => r.Command == "getPlayingInfo");
    }

    [Fact]
    public void AHiddenPieceOpensAsTheServerNamesItAndThePlayersRecordGoesToTheFirstAndLastMoves()
    {
        LGamePlay game = JoinGame(true);
        Push("getPlayingInfo", ("roomMaster", "1002"), ("redPlayer", "1001"));
        Push("startGame");
        Push("updateCurrentTurn", ("currentTurn", "1001"), ("turnTime", 60), ("gameTime", 600));
        Assert.True(Item(0, 3).chess.isUp);

        Item(0, 3).ItemClickListener();
        Item(0, 4).ItemClickListener();
        Assert.NotNull(LastSent("move"));
        PushMove("1001", 0, 3, 0, 4, "1002", new SfsPiece { col = 0, row = 3, isRed = true, rank = "ROOK" });

        Assert.False(Item(0, 4).chess.isUp);
        Assert.IsType<ChessRook>(Item(0, 4).chess);

        game.ButtonRecordClickListener();
        Assert.NotNull(LastSent("getGameLog"));
        string log = "{\"actions\":[{\"time\":1,\"guserid\":\"1001\",\"action\":\"STAR\",\"actionObj\":{\"startPlayer\":[{\"userid\":\"1002\",\"isRedSide\":false},"
            + "{\"userid\":\"1001\",\"isRedSide\":true}]}},{\"time\":2,\"guserid\":\"1001\",\"action\":\"MOVE\",\"actionObj\":{\"moveP\":{\"col\":0,\"row\":3,\"isRed\":true,\"rank\":\"ROOK\"},\"toC\":0,\"toR\":4}}]}";
        Push("getGameLog", ("data", new ByteArray(System.Text.Encoding.UTF8.GetBytes(log))));
        Assert.True(game.uiGameRecord.gameObject.activeSelf);
        game.uiGameRecord.ButtonGoFirstClickListener();
        Assert.True(Item(0, 3).chess.isUp);
        Assert.False(Item(0, 4).HasChess());
        PlayerLoop.RunFrames(5);
        game.uiGameRecord.ButtonGoLastClickListener();
        Assert.False(Item(0, 3).HasChess());
        Assert.IsType<ChessRook>(Item(0, 4).chess);
    }

    [Fact]
    public void MoveHintsTurnedOffAfterACheckLeaveNoPieceFrozen()
    {
        LGamePlay game = JoinGame(false);
        SFSArray pieces = new SFSArray();
        foreach (SfsPiece piece in new[] { new SfsPiece { col = 4, row = 0, isRed = true, rank = "KING" }, new SfsPiece { col = 0, row = 1, isRed = true, rank = "ROOK" },
            new SfsPiece { col = 3, row = 9, rank = "KING" }, new SfsPiece { col = 8, row = 5, rank = "ROOK" } })
        {
            pieces.AddSFSObject(piece.GetSFSObject());
        }
        SFSObject board = new SFSObject();
        board.PutSFSArray("pieces", pieces);
        board.PutBool("isRedTurn", false);
        SFSArray players = new SFSArray();
        players.AddSFSObject(Player("1002"));
        players.AddSFSObject(Player("1001"));
        SFSObject details = new SFSObject();
        details.PutSFSObject("boardDetails", board);
        details.PutSFSArray("playerList", players);
        details.PutUtfString("currentTurn", "1002");
        details.PutInt("turnTime", 10);
        details.PutInt("gameTime", 500);
        Push("getPlayingInfo", ("roomMaster", "1002"), ("redPlayer", "1001"), ("gameDetails", details));
        game.ButtonSettingClickListener();

        PushMove("1002", 8, 5, 4, 5, "1001");
        Item(0, 1).ItemClickListener();
        Item(4, 1).ItemClickListener();
        PushMove("1001", 0, 1, 4, 1, "1002");
        game.ButtonSettingClickListener();
        PushMove("1002", 4, 5, 8, 5, "1001");

        Item(4, 1).ItemClickListener();
        Assert.Contains(Item(0, 1), GamePlayManager.Instance.chessSelected.itemCanMoves);
    }

    /// <summary>The bag's sticker tab: the user ticks the sticker the bag holds, then closes the profile (back to the main menu).</summary>
    static void ChooseStickerInTheBag()
    {
        MenuBarController.Instance.OpenTabUserInfo(1);
        TabLUserInfoBag bag = VKLayerController.Instance.GetLayer<LUserInfo>().tabBag;
        Assert.True(PlayerLoop.RunUntil(() => bag.uiItems.Any(i => i.gameObject.activeSelf), 600));
        bag.tabItemType.buttons[3].onClick.Invoke();
        bag.OnTabChange();
        bag.uiItems.Single(i => i.gameObject.activeSelf).BtItemClickListener();
        VKLayerController.Instance.GetLayer<LUserInfo>().Close();
    }

    [Fact]
    public void ChatInTheRoomSendsAndShowsMessagesAndStickers()
    {
        LGamePlay game = JoinGame(false, ChooseStickerInTheBag);
        Push("getPlayingInfo", ("roomMaster", "1002"), ("redPlayer", "1002"));
        game.ButtonChatClickListener();
        LChat chat = VKLayerController.Instance.GetLayer<LChat>();

        chat.BtChatClickListener();
        PlayerLoop.RunFrames(2);
        Assert.Equal("50_PopupContents/CT_CONTENT_MISSING", VKNotifyController.Instance.txtNotify.text);
        Assert.Null(LastSent("chat"));
        chat.inpChat.text = "Chào bạn";
        chat.BtChatClickListener();
        Assert.Equal("Chào bạn", LastSent("chat").Params.GetUtfString("message"));

        // The opponent writes; a spectator (2001) sends a sticker, in the form the chat's sticker items send it.
        Push("chat", ("userId", "1002"), ("displayName", "Khach1002"), ("message", "Ván nữa nhé"));
        Assert.Equal("Ván nữa nhé", game.uiEnemy.txtChatText.text);
        Push("chat", ("userId", "2001"), ("displayName", "Khach2001"), ("message", "@emo:emo_1"));
        Assert.True(game.uiBubble.imgEmo.gameObject.activeSelf);
        Assert.Equal("emo_1", game.uiBubble.imgEmo.sprite.name);

        game.ButtonChatClickListener();
        PlayerLoop.RunFrames(2);
        UILChatMessageItem[] rows = VKLayerController.Instance.GetLayer<LChat>().infiniteScrollMessage.GetComponentsInChildren<UILChatMessageItem>();
        Assert.Equal(new[] { "Khach2001", "Khach1002" }, rows.Select(a => a.txtName.text));
        Assert.Equal("Ván nữa nhé", rows[1].txtMessage.text);
        Assert.False(rows[1].imgEmo.gameObject.activeSelf);
        Assert.Equal("emo_1", rows[0].imgEmo.sprite.name);
        Assert.True(rows[0].imgEmo.gameObject.activeSelf);

        // The user's own sticker, once the chat's 3 s between messages have passed; the server sends it back to the room.
        Thread.Sleep(3000);
        VKLayerController.Instance.GetLayer<LChat>().goEmoContent.GetComponentsInChildren<UILChatItem>().Single().ButtonItemClickListener();
        Assert.Equal("@emo:emo_1", LastSent("chat").Params.GetUtfString("message"));
        Push("chat", ("userId", "1001"), ("displayName", "Khach1001"), ("message", "@emo:emo_1"));
        Assert.True(game.uiMe.goChatEmo.activeSelf);
        Assert.Equal("emo_1", game.uiMe.imgChatEmo.sprite.name);
    }
}
