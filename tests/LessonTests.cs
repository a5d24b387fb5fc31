using System;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using VKSdk.UI;
using Xunit;

/// <summary>The lessons screen (LKnowledge) from the menu bar: the lesson list, a lesson walked through, a lesson
/// made from a FEN, and the master battles.</summary>
public class LessonTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }


    static LKnowledge OpenKnowledge()
    {
        MenuBarController.Instance.OpenTabKnowledge();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LKnowledge"), 100));
        return Layer<LKnowledge>();
    }

    static string Piece(int x, int y)
    {
        ChessBase chess = GamePlayManager.Instance.GetTableItem(x, y).chess;
        return chess == null || !chess.isLive ? "" : chess.player + " " + chess.type;
    }

    // A click of the layer's Next/Back and the frames its short delay takes.
    static void Click(Action click)
    {
        click();
        PlayerLoop.RunFrames(3);
    }

    static bool Notified(string key) { return VKSdk.Notify.VKNotifyController.Instance.txtNotify.text == "50_PopupContents/" + key; }

    [Fact]
    public void LessonListOpensALessonWalksItAndMarksItDone()
    {
        StartSignedIn(server);
        LKnowledge knowledge = OpenKnowledge();
        knowledge.tabLessonAll.BtLessonBasicClickListener();
        UILKnowledgeContent content = knowledge.uiContent;
        Assert.True(PlayerLoop.RunUntil(() => content.uiGroups.Count == 2, 600));
        Assert.Equal(new[] { "Khai cuộc (0/2)", "Tàn cuộc (0/1)" }, content.uiGroups.Select(a => a.txtTitle.text + " " + a.txtCount.text));
        UILKnowledgeLesson[] lessons = content.uiLessons.Where(a => a.gameObject.activeSelf).ToArray();
        Assert.Equal(new[] { "Pháo đầu", "Thuận pháo" }, lessons.Select(a => a.txtName.text));

        lessons[0].BtItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => GameLessonManager.Instance != null && GameLessonManager.Instance.current != null, 600));
        Assert.Equal("?id=1", server.server.requests.Last(a => a.path == "/api/getBaihoc").query);
        Assert.False(VKLayerController.Instance.goLoading.activeSelf);
        LGameLesson layer = Layer<LGameLesson>();
        Assert.Equal("Pháo đầu: đỏ đưa pháo vào giữa.", layer.txtScrollDesc.text);
        Assert.Equal("RED CANNON", Piece(7, 2));
        Assert.Equal("", Piece(4, 2));

        Click(layer.ButtonNextLessonClickListener);
        Assert.Equal("RED CANNON", Piece(4, 2));
        Assert.Equal("", Piece(7, 2));
        Assert.True(layer.goLessonTurn.activeSelf);
        UILLessonTurnItem[] turns = layer.goTurnItemContent.GetComponentsInChildren<UILLessonTurnItem>();
        Assert.Equal(2, turns.Length);
        Assert.Empty(DatabaseManager._userCache.lessonDone);

        // The second branch ends the lesson.
        Click(turns[1].ButtonItemClickListener);
        Assert.Equal("BLACK KNIGHT", Piece(2, 7));
        Assert.Equal("", Piece(1, 9));
        Assert.Equal("Mã bên trái lên.", layer.txtScrollDesc.text);
        Assert.False(layer.btNextLesson.interactable);

        Click(layer.ButtonBackLessonClickListener);
        Assert.Equal("", Piece(2, 7));
        Assert.Equal("BLACK KNIGHT", Piece(1, 9));
        Assert.Equal("RED CANNON", Piece(4, 2));

        layer.ButtonExitClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LKnowledge"), 100));
        Assert.Equal(new[] { "1" }, DatabaseManager._userCache.lessonDone);
        Assert.Equal("(1/2)", content.uiGroups[0].txtCount.text);
        Assert.Equal(new[] { true, false }, lessons.Select(a => a.goCheck.activeSelf));
    }

    [Fact]
    public void LessonBannerOpensTheLessonOnTheLessonsScreen()
    {
        StartSignedIn(server);
        LMainMenu menu = Layer<LMainMenu>();
        Assert.True(PlayerLoop.RunUntil(() => menu.bannerSlide.content.Cast<Transform>().Count() == 2, 600));
        // a swipe to the lesson's banner, then a tap on it
        Touch(menu.bannerSlide.vkHandAction, 300f, 100f);
        Touch(menu.bannerSlide.vkHandAction, 100f, 100f);
        menu.OnBannerClickListener();
        Assert.True(PlayerLoop.RunUntil(() => GameLessonManager.Instance != null && GameLessonManager.Instance.current != null, 600));
        Assert.Equal(LessonMode.VIEW_ONLY, GameLessonManager.lessonMode);
        Assert.Equal("RED CANNON", Piece(7, 2));
        Assert.Contains(server.server.requests, r => r.path == "/api/getBaihoc" && r.query == "?id=1");

        Layer<LGameLesson>().ButtonExitClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LKnowledge"), 100));
    }

    static void Touch(VKHandAction area, float fromX, float toX)
    {
        area.OnPointerDown(new PointerEventData { position = new Vector2(fromX, 0f) });
        area.OnPointerUp(new PointerEventData { position = new Vector2(toX, 0f) });
    }

    [Fact]
    public void CreateLessonFromFenWithMovesIsRefusedWithoutVipThenSavedWithVipAndName()
    {
        StartSignedIn(server);
        LKnowledge knowledge = OpenKnowledge();
        knowledge.tabSlide.Init(1);
        knowledge.OnTabChange();
        Assert.True(knowledge.tabLessonMe.goVipLocks.All(a => a.activeSelf));

        // Without VIP the lock offers to buy or to try: trying opens the FEN input.
        knowledge.tabLessonMe.BtCreateLessonFENClickListener();
        Layer<LPopup>().BtCancelClickListener();
        LLessonPopup popup = Layer<LLessonPopup>();
        Assert.True(popup.goViewInputFEN.activeSelf);
        popup.inpInputFEN.text = "";
        popup.BtLessonCreateFromFENClickListener();
        PlayerLoop.RunFrames(2);
        Assert.Equal("50_PopupContents/LS_FEN_EMPTY", VKSdk.Notify.VKNotifyController.Instance.txtNotify.text);
        Assert.False(VKLayerController.Instance.IsLayerExisted("LGameLesson"));

        popup.inpInputFEN.text = ThisGameManager.FEN_START + " moves h2e2 h9g7";
        popup.BtLessonCreateFromFENClickListener();
        Assert.True(PlayerLoop.RunUntil(() => GameLessonManager.Instance != null && GameLessonManager.Instance.current != null, 100));
        Assert.Equal(LessonMode.EDIT, GameLessonManager.lessonMode);
        LGameLesson layer = Layer<LGameLesson>();
        Click(layer.ButtonNextLessonClickListener);
        Click(layer.ButtonNextLessonClickListener);
        Assert.Equal("RED CANNON", Piece(4, 2));
        Assert.Equal("BLACK KNIGHT", Piece(6, 7));

        // One move played on the board goes on from the lesson's last one.
        ExecuteEvents.Click(GamePlayManager.Instance.GetTableItem(1, 0).gameObject);
        ExecuteEvents.Click(GamePlayManager.Instance.GetTableItem(2, 2).gameObject);
        Assert.True(PlayerLoop.RunUntil(() => GameLessonManager.Instance.current.rank == "KNIGHT" && GameLessonManager.Instance.current.isRed, 200));
        Assert.True(GameLessonManager.Instance.IsLessonMaking());

        layer.ButtonSaveLessonClickListener();
        PlayerLoop.RunFrames(2);
        Assert.Equal("50_PopupContents/LS_VIP_SAVELESSON_LOCK", Layer<LPopup>().txtContent.text);
        Assert.DoesNotContain(server.server.requests, a => a.path == "/api/saveBaihoc");

        // Buying VIP: the shop opens, the lesson kept with its moves for when the lessons screen opens again.
        Layer<LPopup>().BtOkClickListener();
        PlayerLoop.RunFrames(2);
        Assert.True(VKLayerController.Instance.IsCurrentLayer("LShop"));
        Assert.False(VKLayerController.Instance.IsLayerExisted("LGameLesson"));
        Assert.Equal(new[] { "", "CANNON", "KNIGHT", "KNIGHT" }, LKnowledge._cacheLesson.moveLists[0].moves.Select(a => a.rank));

        // A guest buys VIP with gạo only once signed in with Callania; the 30-day VIP unlocks saving.
        TabLShopGoldPackage tabGold = Layer<LShop>().tabGold;
        Assert.True(PlayerLoop.RunUntil(() => !VKLayerController.Instance.goLoading.activeSelf, 600));
        tabGold.BtVipClickListener(tabGold.uiVipPackages[1]);
        Layer<LVipPopup>().BtBuyCALLANIAClickListener();
        Assert.Equal("50_PopupContents/BG_MUST_LOGIN_CALLANIA", Layer<LPopup>().txtContent.text);
        Layer<LPopup>().BtOkClickListener();
        Layer<LVipPopup>().BtCloseClickListener();
        SignInWithCallania();
        MenuBarController.Instance.OpenTabShop(0);
        tabGold = Layer<LShop>().tabGold;
        Assert.True(PlayerLoop.RunUntil(() => tabGold.gao == 100000 && !VKLayerController.Instance.goLoading.activeSelf, 600));
        tabGold.BtVipClickListener(tabGold.uiVipPackages[1]);
        LVipPopup vip = Layer<LVipPopup>();
        vip.BtBuyCALLANIAClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => vip.goReceived.activeSelf, 600));
        Assert.Equal(30, DatabaseManager.Instance.GetVipLevel());

        // The lessons screen offers the kept lesson; with a name it is saved with its moves.
        MenuBarController.Instance.OpenTabKnowledge();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LPopup") && !VKLayerController.Instance.goLoading.activeSelf, 600));
        Assert.Equal("50_PopupContents/LS_LESSON_CONTINUE", Layer<LPopup>().txtContent.text);
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => GameLessonManager.Instance != null && GameLessonManager.Instance.current != null, 100));
        layer = Layer<LGameLesson>();
        layer.ButtonSaveLessonClickListener();
        popup = Layer<LLessonPopup>();
        popup.BtSaveLessonClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Notified("LS_LESSON_NAME_MISSING"), 600));
        Assert.True(popup.goSaveLesson.activeSelf);
        popup.inpLessonName.text = "Pháo đầu mã";
        popup.BtSaveLessonClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LKnowledge"), 600));
        string body = Uri.UnescapeDataString(server.server.requests.Single(a => a.path == "/api/saveBaihoc").body.Replace('+', ' '));
        Assert.Contains("name=Pháo đầu mã&groupName=Khai cuộc&data=", body);
        DLessonJson saved = LitJson.JsonMapper.ToObject<DLessonJson>(body.Substring(body.IndexOf("&data=") + 6));
        Assert.Equal(new[] { "", "CANNON", "KNIGHT", "KNIGHT" }, saved.moveLists[0].moves.Select(a => a.rank));
        Assert.True(PlayerLoop.RunUntil(() => Notified("LS_SAVE_LESSON_SUCCESS"), 600));
        Assert.False(VKLayerController.Instance.IsLayerExisted("LGameLesson"));
        Assert.True(Layer<LKnowledge>().tabLessonMe.gameObject.activeSelf);
        Assert.True(Layer<LKnowledge>().tabLessonMe.goVipLocks.All(a => !a.activeSelf));
    }

    [Fact]
    public void MasterBattlesListTheMastersAndTheirMatchesAndAMatchReplays()
    {
        StartSignedIn(server);
        LKnowledge knowledge = OpenKnowledge();
        knowledge.tabLessonAll.BtMasterBattleClickListener();
        TabMasterBattle tab = knowledge.tabMasterBattle;
        Assert.True(PlayerLoop.RunUntil(() => tab._masterScroll.GetComponentsInChildren<UITabMasterBattleItem>().Length == 2, 600));
        UITabMasterBattleItem[] masters = tab._masterScroll.GetComponentsInChildren<UITabMasterBattleItem>();
        Assert.Equal(new[] { "Kiện tướng A", "Kiện tướng B" }, masters.Select(a => a.uiPlayer.txtName.text));
        Assert.Equal("2400", masters[0].uiPlayer.txtElo.text);

        masters[0].BtItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => tab.txtChessUpWinRate.text != "0%"
            && tab._matchScroll.GetComponentsInChildren<UITabMasterBattleMatchItem>().Length == 2, 600));
        Assert.True(tab.goMatch.activeSelf);
        UITabMasterBattleMatchItem[] matches = tab._matchScroll.GetComponentsInChildren<UITabMasterBattleMatchItem>();
        Assert.Equal(new[] { "#800001", "#800002" }, matches.Select(a => a.txtId.text));
        Assert.Equal(new[] { "+12", "" }, matches.Select(a => a.txtEloPlayer1Add.text));
        Assert.Equal("75.0%", tab.txtChessWinRate.text);
        Assert.Contains(server.server.requests, a => a.path == "/api/bestMatchList" && a.query.Contains("userid=2001"));
        Assert.Equal(new[] { "?userid=2001&playtype=1", "?userid=2001&playtype=2" },
            server.server.requests.Where(a => a.path == "/api/playerInfo2").Select(a => a.query));

        tab.BtMasterInfoClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LTournamentRule"), 600));
        Assert.Equal("Vô địch quốc gia.", Layer<LTournamentRule>().txtInfo.text);
        Layer<LTournamentRule>().BtBackClickListener();

        matches[0].BtItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => GameReplayManager.Instance != null && GameReplayManager.Instance.dGameLog != null, 600));
        Assert.Equal("?vanid=800001", server.server.requests.Single(a => a.path == "/api/bestMatchLog").query);
        Assert.Equal("800001", GameReplayManager.Instance.vanId);
        Layer<LGameReplay>().ButtonNextClickListener();
        PlayerLoop.RunFrames(40);
        Assert.Equal("RED CANNON", Piece(4, 2));
        Assert.Equal("", Piece(7, 2));
    }
}
