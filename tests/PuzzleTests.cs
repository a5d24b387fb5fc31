using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using VKSdk.UI;
using Xunit;

/// <summary>Puzzles from the main menu's puzzle button, and the match history and its replays from the menu bar's
/// user info, as a guest plays them with the web API stand-in's answers.</summary>
public class PuzzleTests : GameTest
{
    readonly TestServer server = new TestServer();

    // The last test's signed-in user (a static of the game) would be saved into this test's fresh data folder.
    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    List<GameServer.Request> Requests(string api)
    {
        lock (server.server.requests) return server.server.requests.Where(r => r.path.EndsWith("/" + api)).ToList();
    }

    static TableItem Item(int col, int row)
    {
        Vector2Int point = GamePlayManager.Instance.MappingPositionWithClient(col, row);
        return GamePlayManager.Instance.GetTableItem(point.x, point.y);
    }

    LPuzzleLobby OpenLobby()
    {
        StartSignedIn(server);
        VKLayerController.Instance.GetLayer<LMainMenu>().BtCoTheClickListener();
        LPuzzleLobby lobby = VKLayerController.Instance.GetLayer<LPuzzleLobby>();
        Assert.True(PlayerLoop.RunUntil(() => !string.IsNullOrEmpty(lobby.tabMenu.txtDailyTitle.text), 600));
        return lobby;
    }

    static LGamePuzzle OpenDaily(LPuzzleLobby lobby) { return OpenPuzzle(lobby.tabMenu.BtDailyClickListener); }

    static LGamePuzzle OpenPuzzle(System.Action click)
    {
        click();
        LGamePuzzle game = VKLayerController.Instance.GetLayer<LGamePuzzle>();
        Assert.True(PlayerLoop.RunUntil(() => game.puzzle != null && GamePuzzleManager.Instance.moves != null, 600));
        return game;
    }

    // The player's move clicked on the board, then the line's answer if one comes.
    static void Play(string move)
    {
        TableItem[] items = GamePlayManager.Instance.GetMoveTableFromSfsMove(new SfsMove(move));
        ExecuteEvents.Click(items[0].gameObject);
        ExecuteEvents.Click(items[1].gameObject);
        int count = GamePuzzleManager.Instance.moves.Count;
        PlayerLoop.RunUntil(() => GamePuzzleManager.Instance.moves.Count > count, 100);
        PlayerLoop.RunUntil(() => GamePuzzleManager.Instance.isDone || GamePuzzleManager.Instance.moves.Count % 2 == 0, 200);
        PlayerLoop.RunFrames(30);
    }

    static void Solve(LGamePuzzle game)
    {
        Play("a0a9");
        Play("c9d7");
        Assert.True(game.goWin.activeSelf);
    }

    [Fact]
    public void DailyPuzzleThatFailedToLoadOpensNoPuzzle()
    {
        server.Write("api/cotheDaily.json", "{ \"status\": 1, \"message\": \"Lỗi máy chủ\" }");
        StartSignedIn(server);
        VKLayerController.Instance.GetLayer<LMainMenu>().BtCoTheClickListener();
        LPuzzleLobby lobby = VKLayerController.Instance.GetLayer<LPuzzleLobby>();
        Assert.True(PlayerLoop.RunUntil(() => Requests("cotheDaily").Count == 1 && !VKLayerController.Instance.goLoading.activeSelf, 600));
        lobby.tabMenu.BtDailyClickListener();
        lobby.tabMenu.BtPuzzleClickListener();
        Assert.Null(VKLayerController.Instance.GetLayer<LGamePuzzle>());
    }

    [Fact]
    public void DailyPuzzleSolvedIsSentAndCountedAWrongMoveLoses()
    {
        LGamePuzzle game = OpenDaily(OpenLobby());
        Assert.Equal(4, DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, "energie").GetNumber());

        Play("a0a1");
        Assert.True(game.goLose.activeSelf);
        Assert.False(game.goWin.activeSelf);
        PlayerLoop.RunFrames(30);
        Assert.Empty(Requests("userGiaiThe"));

        game.ButtonRetryClickListener();
        Play("a0a9");
        Assert.True(Item(5, 9).HasChess());
        Play("c9d7");
        Assert.True(game.goWin.activeSelf);
        Assert.True(PlayerLoop.RunUntil(() => LPuzzleLobby._puzzleDaily.current_done == "1", 600));
        string sent = System.Uri.UnescapeDataString(Requests("userGiaiThe").Single().body).Replace('+', ' ');
        Assert.Contains("id=101", sent);
        Assert.Contains("numberMoves=2", sent);
        Assert.Contains("fen=2N1k4/9/9/9/9/9/9/9/9/R2K5 w moves a0a9 e9f9 c9d7", sent);
        Assert.Contains("daily=1", sent);

        Assert.True(game.goNext.activeSelf);
        game.ButtonNextClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Requests("cotheDetail").Count == 2, 600));
        Assert.Equal("?id=102&daily=1", Requests("cotheDetail")[1].query);
    }

    [Fact]
    public void RandomPuzzleHintsFreeThenPaidUndoTakesTheLastMoveBackThenAPuzzlePackIsBought()
    {
        LPuzzleLobby lobby = OpenLobby();
        // The energy the server counts shows on the menu bar, and a random puzzle spends it.
        Assert.True(PlayerLoop.RunUntil(() => MenuBarController.Instance.txtPuzzleEnergie.text == "4", 600));
        LGamePuzzle game = OpenPuzzle(lobby.tabMenu.BtPuzzleClickListener);
        Assert.Equal("?id=205&daily=0", Requests("cotheDetail").Single().query);
        Assert.Equal("Cờ thế 205", game.txtTitle.text);
        game.ButtonHintClickListener();
        ChessLessonArrow arrow = game.chessArrowPool.GetComponentInChildren<ChessLessonArrow>(true);
        Assert.True(arrow.gameObject.activeSelf);
        Assert.Equal(0, LPuzzleLobby._puzzleDaily.freeHint);
        Assert.Empty(Requests("cotheUseItem"));

        arrow.ButtonArrowClickListener();
        Assert.True(PlayerLoop.RunUntil(() => GamePuzzleManager.Instance.moves.Count == 2, 200));
        Assert.False(arrow.gameObject.activeSelf);
        game.ButtonHintClickListener();
        Assert.True(PlayerLoop.RunUntil(() => arrow.gameObject.activeSelf, 600));
        Assert.Equal("shopid=92", Requests("cotheUseItem").Single().body);
        Assert.Equal(0, DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, "hint").GetNumber());

        game.ButtonUndoClickListener();
        Assert.Empty(GamePuzzleManager.Instance.moves);
        Assert.Equal(0, LPuzzleLobby._puzzleDaily.freeUndo);
        Assert.Equal(ChessType.ROOK, Item(0, 0).chess.type);
        Assert.Equal(ChessType.KING, Item(3, 9).chess.type);
        Assert.False(Item(0, 9).HasChess() || Item(3, 8).HasChess());
        Assert.True(GamePlayManager.isMyTurn);

        // No free undo left, none in the bag and no ad: the puzzle packs, one bought with gold.
        Play("a0a9");
        game.ButtonUndoClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LPuzzlePackage"), 100));
        VKLayerController.Instance.GetLayer<LPuzzlePackage>().uiPacks[0].BtItemClickListener();
        VKLayerController.Instance.GetLayer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LReward"), 600));
        Assert.Equal("shop_id=94&real_price=10000", Requests("shopBuyPack").Single().body);
        Assert.Equal(new[] { "energie 5", "hint 3", "undo 3" }, VKLayerController.Instance.GetLayer<LReward>().uiItems
            .Where(a => a.gameObject.activeSelf).Select(a => a.dReward.img_id + " " + a.dReward.value));
        Assert.Equal(40000, DatabaseManager._user.gold_money);
    }

    [Fact]
    public void RankTabAndPuzzleRankListTheAnswersPlayers()
    {
        LPuzzleLobby lobby = OpenLobby();
        lobby.tabMenu.BtRankClickListener();
        Assert.True(PlayerLoop.RunUntil(() => lobby.tabRank.rankDaily != null, 600));
        UIPuzzleRankItem[] rows = lobby.tabRank._infiniteScroll.GetComponentsInChildren<UIPuzzleRankItem>();
        Assert.Equal(new[] { "Xe Ngựa", "Cao Thủ Pháo" }, rows.Select(a => a.uiPlayer.txtName.text));
        Assert.Equal("02:20", rows[0].txtTime.text);
        Assert.True(lobby.tabRank.uiRankMe.gameObject.activeSelf);

        LGamePuzzle game = OpenDaily(lobby);
        Solve(game);
        game.ButtonRankClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LPuzzleRank"), 600));
        LPuzzleRank rank = VKLayerController.Instance.GetLayer<LPuzzleRank>();
        Assert.Equal("?id=101", Requests("cotheRankThe").Single().query);
        Assert.Equal(new[] { "Cao Thủ Pháo", "Xe Ngựa", "" }, rank.txtPlayers.Take(3).Select(a => a.text));
        Assert.Equal("2", rank.txtPlayerNums[0].text);
        Assert.False(rank.goIndexs[2].activeSelf);
    }

    static LGameReplay WaitReplay()
    {
        Assert.True(PlayerLoop.RunUntil(() => GameReplayManager.Instance != null && GameReplayManager.Instance.dGameLog != null, 600));
        PlayerLoop.RunFrames(5);
        return VKLayerController.Instance.GetLayer<LGameReplay>();
    }

    static void Step(System.Action click)
    {
        click();
        PlayerLoop.RunFrames(40);
    }

    [Fact]
    public void HistoryListsTheGamesAndARowReplaysForwardAndBack()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabUserInfo();
        LUserInfo userInfo = VKLayerController.Instance.GetLayer<LUserInfo>();
        userInfo.tabSlide.buttons[3].onClick.Invoke();
        userInfo.OnTabChange();
        TabLUserInfoHistory history = userInfo.tabHistory;
        Assert.True(PlayerLoop.RunUntil(() => history.uiItems[0].gameObject.activeSelf, 600));
        Assert.Equal(new[] { "#900001", "#900000" }, history.uiItems.Where(a => a.gameObject.activeSelf).Select(a => a.txtId.text));
        Assert.Equal(history.cBackgrounds[1], history.uiItems[1].imgBackground.color);

        history.uiItems[0].BtItemClickListener();
        LGameReplay replay = WaitReplay();
        Assert.Equal("?vanid=900001", Requests("historyInfo").Single().query);
        for (int i = 0; i < 4; i++) Step(replay.ButtonNextClickListener);
        Assert.Equal(ChessType.CANNON, Item(4, 6).chess.type);
        Assert.False(replay.btNext.interactable);

        Step(replay.ButtonBackClickListener);
        Step(replay.ButtonBackClickListener);
        Assert.Equal(ChessType.SOLDIER, Item(4, 6).chess.type);
        Assert.Equal(ChessType.CANNON, Item(4, 2).chess.type);
        Assert.False(Item(4, 7).HasChess());
        Assert.Equal(ChessPlayer.BLACK, Item(7, 7).chess.player);
        Step(replay.ButtonBackClickListener);
        Assert.False(replay.btBack.interactable);
        Assert.False(Item(4, 2).HasChess());
        Assert.Equal(32, Enumerable.Range(0, 90).Count(i => Item(i % 9, i / 9).HasChess()));
    }

    [Fact]
    public void SharedReplayLinkOpensTheReplay()
    {
        StartSignedIn(server);
        ThisGameManager.OpenActionFromDynamicLink(ThisGameManager.GetLongActionLink("900001", AutoActionType.HISTORY));
        WaitReplay();
        Assert.Equal("900001", GameReplayManager.Instance.vanId);
    }
}
