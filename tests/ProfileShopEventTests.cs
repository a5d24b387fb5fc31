using System.Linq;
using UnityEngine;
using VKSdk.UI;
using Xunit;

/// <summary>The profile's tabs, the inbox, another player's detail, the shop, VIP and the events, each run from the
/// program's start through the handlers its clicks call.</summary>
public class ProfileShopEventTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    /// <summary>The layer of that type, once it has opened.</summary>
    static new T Layer<T>() where T : VKLayer
    {
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted(typeof(T).Name), 600), typeof(T).Name);
        return VKLayerController.Instance.GetLayer<T>();
    }

    /// <summary>The events screen opened from the menu bar, and a click on the event of that type in its list.</summary>
    static void OpenEvent(string type)
    {
        if (!VKLayerController.Instance.IsLayerExisted("LEvent")) MenuBarController.Instance.OpenTabEvent();
        LEvent events = Layer<LEvent>();
        Assert.True(PlayerLoop.RunUntil(() => events.GetComponentsInChildren<UILEventItem>().Any(i => i.dItem?.type == type), 600), type);
        events.GetComponentsInChildren<UILEventItem>().First(i => i.dItem.type == type).ButtonItemClickListener();
    }

    /// <summary>The reward popup closed once it has opened, then the game run until the user's gold is that sum.</summary>
    static void CloseReward(long gold)
    {
        Layer<LReward>().BtCloseClickListener();
        Assert.True(PlayerLoop.RunUntil(() => DatabaseManager._user.gold_money == gold, 600));
    }

    bool Answered(string path) { return server.server.requests.Any(r => r.path.EndsWith("/" + path)); }

    [Fact]
    public void StatisticsComputeLoseCountAndWinRateAndListTheRanks()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabUserInfo(0);
        LUserInfo userInfo = Layer<LUserInfo>();
        Assert.True(PlayerLoop.RunUntil(() => userInfo.tabStatistic.txtWinRate.text == "55.0%", 600));
        Assert.Equal("6", userInfo.tabStatistic.txtTotalLose.text);

        userInfo.tabStatistic.statisticSlide.Init(2);
        userInfo.tabStatistic.OnTabChange();
        Assert.True(userInfo.tabStatistic.goRank.activeSelf);
        UITabStatisticRankItem[] ranks = userInfo.tabStatistic.rankScroll.GetComponentsInChildren<UITabStatisticRankItem>();
        Assert.Equal(new[] { "0 - 1099", "1100 - 1299", "1300 - 1599", "1600+" }, ranks.Select(r => r.txtPoint.text));
        Assert.Equal(new[] { 1, 2, 3, 4 }, ranks.Select(r => r.goStars.Count(s => s.activeSelf)));
        Assert.Equal("6_Ranks/RANK_3_4", ranks[3].txtName.text);
    }

    [Fact]
    public void BagUsesAnItemAndShowsAnExpiredOneAsExpired()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabUserInfo(1);
        TabLUserInfoBag bag = Layer<LUserInfo>().tabBag;
        Assert.True(PlayerLoop.RunUntil(() => bag.uiItems.Count(i => i.gameObject.activeSelf) == 3, 600));
        // to the sticker tab and back, then a board used
        bag.tabItemType.buttons[3].onClick.Invoke();
        bag.OnTabChange();
        bag.tabItemType.buttons[0].onClick.Invoke();
        bag.OnTabChange();
        bag.uiItems.First(i => i.dItem.img_id == "board_default_1").BtItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => DatabaseManager.Instance.GetBoardUsing() == "board_default_1", 600));
        Assert.True(bag.uiItems.First(i => i.dItem.img_id == "board_default_1").goTick.activeSelf);
        Assert.Equal("board_default_1", bag.uiItems.First(i => i.dItem.img_id == "board_default_1").imgIconBoard.sprite.name);

        bag.uiItems.First(i => i.dItem.img_id == "board_2").BtItemClickListener();
        Assert.Equal("EXPIRED", Layer<LPopup>().txtTitle.text);
        Assert.Equal(1, server.server.requests.Count(r => r.path.EndsWith("/bagUseItem")));
    }

    [Fact]
    public void InboxReadsAMailAndClaimsItsGoldAndItem()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabUserInfo(2);
        TabLUserInfoInbox inbox = Layer<LUserInfo>().tabInbox;
        Assert.True(PlayerLoop.RunUntil(() => MenuBarController.Instance.txtMailCount.text == "1", 600));
        UITabInboxItem mail = inbox.infiniteMailScroll.GetComponentsInChildren<UITabInboxItem>().First(i => i.dItem.id == "701");
        mail.BtItemClickListener();
        LInboxInfo info = Layer<LInboxInfo>();
        Assert.Equal("Quà tân thủ", info.txtTitle.text);
        info.BtAcceptClickListener();

        LReward reward = Layer<LReward>();
        Assert.Equal("avatar_2", reward.uiItems.Single(i => i.gameObject.activeSelf).dReward.img_id);
        Assert.Equal(70000, DatabaseManager._user.gold_money);
        Assert.Equal("2025-06-16 08:30:00", DatabaseManager.Instance.GetBagItem(ProductType.AVATAR, "avatar_2").time_expire);
        Assert.False(MenuBarController.Instance.goMailNotify.activeSelf);
        Assert.True(mail.dItem.IsRead());
    }

    [Fact]
    public void AnotherPlayersDetailFromTheFriendListAndAReport()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabFriend(0);
        LCommunity community = Layer<LCommunity>();
        Assert.True(PlayerLoop.RunUntil(() => community.GetComponentsInChildren<UITabFriendItem>().Any(i => i.dFriendData?.friend_id == "1002"), 600));
        community.GetComponentsInChildren<UITabFriendItem>().First(i => i.dFriendData?.friend_id == "1002").BtFriendItemClick();
        LUserDetail detail = Layer<LUserDetail>();
        Assert.True(PlayerLoop.RunUntil(() => detail.txtWinRate.text == "55.0%", 600));
        Assert.Equal("1002", detail.txtUserId.text);

        detail.BtReportClickListener();
        LReportPopup report = Layer<LReportPopup>();
        report.BtReportClickListener();
        Assert.True(PlayerLoop.RunUntil(() => !VKLayerController.Instance.IsLayerExisted("LReportPopup"), 600));
        Assert.Contains("user_report=1002", server.server.requests.Single(r => r.path.EndsWith("/reportUser")).body);
    }

    [Fact]
    public void ShopBuysAnItemWithGoldAndAsksAGuestToSignInForGao()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabShop(2);
        LShop shop = Layer<LShop>();
        Assert.True(PlayerLoop.RunUntil(() => shop.tabOther.uiItems.Any(i => i.gameObject.activeSelf && i.dItem.img_id == "avatar_2"), 600));
        shop.tabOther.uiItems.Single(i => i.gameObject.activeSelf && i.dItem.img_id == "avatar_2").BtItemClickListener();
        LShopPopup days = Layer<LShopPopup>();
        Assert.Equal("30,000", days.txtDayPrices[1].text);
        days.BtBuyClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => DatabaseManager._user.gold_money == 45000, 600));
        Assert.Equal("SUCCESS", Layer<LPopup>().txtTitle.text);
        Assert.Contains("shop_id=3&real_price=5000", server.server.requests.Single(r => r.path.EndsWith("/shopBuy")).body);

        Layer<LPopup>().BtCancelClickListener();
        shop.tabSlide.Init(0);
        shop.OnTabChange();
        shop.tabGold.goGoldItemContent.GetComponentsInChildren<UITabGoldPackageItem>().First().BtItemClickListener();
        Assert.Equal("50_PopupContents/BG_MUST_LOGIN_CALLANIA", Layer<LPopup>().txtContent.text);
        Assert.False(Answered("buyGoldByGao"));
    }

    [Fact]
    public void EventsDailyRewardFirstPurchaseAndPigBankClaimTheirRewardsAndTheSpecialPackShowsItsItems()
    {
        StartSignedIn(server);
        OpenEvent("2");
        Layer<LEventDailyReward>().BtReceivedClickListener();
        Assert.Equal("1000", Layer<LReward>().uiItems.Single(i => i.gameObject.activeSelf).dReward.value);
        CloseReward(51000);

        OpenEvent("1");
        Assert.True(PlayerLoop.RunUntil(() => Layer<LEventFirstPurchase>().imgBg.sprite.texture != null, 600));
        Layer<LEventFirstPurchase>().BtReceivedClickListener();
        Assert.Equal(2, Layer<LReward>().uiItems.Count(i => i.gameObject.activeSelf));
        CloseReward(60000);
        Assert.NotNull(DatabaseManager.Instance.GetBagItem(ProductType.BORDER, "border_2"));

        OpenEvent("6");
        LEventPig pig = Layer<LEventPig>();
        Assert.True(pig.goReceives[0].activeSelf && !pig.goReceives[1].activeSelf);
        pig.BtReceiveClickListener(0);
        Assert.True(PlayerLoop.RunUntil(() => pig.goReceiveds[0].activeSelf, 600));
        Assert.Contains("point=50", server.server.requests.Single(r => r.path.EndsWith("/eventPigReceive")).body);
        CloseReward(60000);
        pig.BtCloseClickListener();

        OpenEvent("7");
        LEventSpecialPack pack = Layer<LEventSpecialPack>();
        Assert.Equal(new[] { "100000", "10", "3" }, pack.goItemContent.GetComponentsInChildren<UILRewardItem>().Select(i => i.dReward.value));
        Assert.True(pack.eventCountdown.gameObject.activeSelf);
    }

    [Fact]
    public void EventsLuckySpinAndLuckyNumberRefuseThenPlay()
    {
        StartSignedIn(server);
        OpenEvent("99");
        LEventLuckySpin spin = Layer<LEventLuckySpin>();
        spin.BtSpinClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted("LReward"), 3000));
        Assert.True(spin.uiRewards[2].goReceived.activeSelf);
        CloseReward(55000);
        spin.BtSpinClickListener();
        Assert.Equal("50_PopupContents/LK_NOTENOUGH_GOLD", Layer<LPopup>().txtContent.text);
        Assert.Equal(1, server.server.requests.Count(r => r.path.EndsWith("/spinDo")));
        Layer<LPopup>().BtCancelClickListener();
        spin.BtHistoryClickListener();
        Assert.Equal("#1", Layer<LLuckySpinPopup>().uiItems[0].txtID.text);
        Layer<LLuckySpinPopup>().BtCloseClickListener();
        spin.BtCloseClickListener();

        OpenEvent("9");
        LEventLuckyNumber number = Layer<LEventLuckyNumber>();
        Assert.True(PlayerLoop.RunUntil(() => number.goCreate.activeSelf, 600));
        number.BtAcceptClickListener();
        Assert.Equal("0_Event/LN_NUMBER_NONE", Layer<LPopup>().txtContent.text);
        Layer<LPopup>().BtOkClickListener();
        number.BtCreateClickListener();
        Assert.True(PlayerLoop.RunUntil(() => number.txtNumbers[5].text == "6", 600));
        number.BtAcceptClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => number.goMyNumber.activeSelf, 600));
        Assert.Equal(45000, DatabaseManager._user.gold_money);
        Assert.Equal("56", number.txtLastNumber.text);
    }

    [Fact]
    public void FreeGoldAndAGiftCodeAreClaimed()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabShop(0);
        LShop shop = Layer<LShop>();
        Assert.True(PlayerLoop.RunUntil(() => shop.tabGold.uiGoldFree.canGetReward, 600));
        shop.tabGold.BtFreeGoldClickListener();
        Assert.Equal("2000", Layer<LReward>().uiItems.Single(i => i.gameObject.activeSelf).dReward.value);
        CloseReward(52000);

        SettingsTab().BtGiftcodeClickListener();
        LGiftcode giftcode = Layer<LGiftcode>();
        giftcode.BtGiftcodeClickListener();
        Assert.Equal("50_PopupContents/GC_GIFTCODE_MISSING", VKSdk.Notify.VKNotifyController.Instance.txtNotify.text);
        Assert.False(Answered("giftcode"));
        giftcode.inpGiftcode.text = "TUONGKY2025";
        giftcode.BtGiftcodeClickListener();
        Assert.Equal(2, Layer<LReward>().uiItems.Count(i => i.gameObject.activeSelf));
        Assert.Equal(60000, DatabaseManager._user.gold_money);
        Assert.Contains("code=TUONGKY2025", server.server.requests.Single(r => r.path.EndsWith("/giftcode")).body);
    }

    [Fact]
    public void VipWithTooLittleGaoIsRefusedThenBought()
    {
        StartSignedIn(server);
        SignInWithCallania();
        Assert.Equal(SigninType.GAMETV, DatabaseManager._signinType);
        string gao = server.Read("api/getGaoCallania.json");
        server.Write("api/getGaoCallania.json", "{ \"status\": 0, \"message\": \"\", \"data\": 0 }");
        MenuBarController.Instance.OpenTabShop(0);
        TabLShopGoldPackage tabGold = Layer<LShop>().tabGold;
        Assert.True(PlayerLoop.RunUntil(() => Answered("getGaoCallania") && !VKLayerController.Instance.goLoading.activeSelf, 600));
        tabGold.BtVipClickListener(tabGold.uiVipPackages[0]);
        Layer<LVipPopup>().BtBuyCALLANIAClickListener();
        Assert.Equal("50_PopupContents/BG_NOT_ENOUGHT_GAO", Layer<LPopup>().txtContent.text);
        Layer<LPopup>().BtCancelClickListener();
        Layer<LVipPopup>().BtCloseClickListener();

        // The player tops up gạo on Callania's site, outside the game, then refreshes it in the shop.
        server.Write("api/getGaoCallania.json", gao);
        tabGold.BtRefreshGaoClickListener();
        Assert.True(PlayerLoop.RunUntil(() => tabGold.gao == 100000, 600));
        tabGold.BtVipClickListener(tabGold.uiVipPackages[0]);
        LVipPopup vip = Layer<LVipPopup>();
        Assert.Equal("VIP 7 ngày", vip.txtTitle.text);
        vip.BtBuyCALLANIAClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => vip.goReceived.activeSelf, 600));
        Assert.NotNull(DatabaseManager.Instance.GetBagItem(ProductType.VIP, "callania.tuongky.vip7"));
        Assert.Contains("shopid=12", server.server.requests.Single(r => r.path.EndsWith("/buyVipByGao")).body);
    }
}
