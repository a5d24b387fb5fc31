using System.IO;
using System.Linq;
using Sfs2X;
using UnityEngine;
using VKSdk.Notify;
using VKSdk.UI;
using Xunit;

/// <summary>The community's jobs from the program's start: friends, the QR code and clans.</summary>
public class CommunityTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    void SignIn() { SignIn(server); }

    /// <summary>The start signed in, with the sign-in's own web answers all handled.</summary>
    internal static void SignIn(TestServer server)
    {
        StartSignedIn(server);
        PlayerLoop.RunUntil(() => !PlayerLoop.realTimeWork(), 3000);
        PlayerLoop.RunFrames(2);
    }


    static T[] Rows<T>(Component list) where T : Component { return list.GetComponentsInChildren<T>(); }

    int Requests(string path) { lock (server.server.requests) return server.server.requests.Count(r => r.path == "/api/" + path); }

    /// <summary>The friends' tab opened from the menu bar, or, once open, its tab button clicked.</summary>
    static TabLCommunityFriend OpenFriends(int tab)
    {
        TabLCommunityFriend friends = Layer<LCommunity>()?.tabFriend;
        if (friends == null || !friends.gameObject.activeSelf) MenuBarController.Instance.OpenTabFriend(tab);
        else
        {
            friends.tabSlide.Init(tab);
            friends.OnTabChange();
        }
        friends = Layer<LCommunity>().tabFriend;
        PlayerLoop.RunUntil(() => !VKLayerController.Instance.goLoading.activeSelf && friends.tabSlide.currentIndex == tab, 3000);
        PlayerLoop.RunFrames(5);
        return friends;
    }

    [Fact]
    public void FriendsSearchAddAcceptRemoveAndOnline()
    {
        SignIn();
        SmartFoxServer.Login("1002");
        TabLCommunityFriend friends = OpenFriends(1);
        friends.BtSearchClickListener();
        Assert.Equal("50_PopupContents/FR_FIND_MINCHAR", VKNotifyController.Instance.txtNotify.text);
        Assert.Equal(0, Requests("userSearch"));

        friends.inpSearch.text = "Pháo";
        friends.BtSearchClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 2, 3000));
        UITabFriendItem found = Rows<UITabFriendItem>(friends.vkInfiniteScroll).First(r => r.index == 0);
        Assert.Equal("1005", found.dUserData.userid);
        Assert.True(found.goBtInvite.activeSelf);
        Assert.False(Rows<UITabFriendItem>(friends.vkInfiniteScroll).First(r => r.index == 1).goBtInvite.activeSelf);
        found.BtInviteItemClick();
        Assert.True(PlayerLoop.RunUntil(() => !found.goBtInvite.activeSelf, 3000));

        friends = OpenFriends(2);
        UITabFriendItem invitation = Assert.Single(Rows<UITabFriendItem>(friends.vkInfiniteScroll));
        Assert.Equal("1004", invitation.dFriendData.friend_id);
        invitation.BtAcceptItemClick();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 0, 3000));
        Assert.NotNull(SfsChessManager.Instance.GetBuddyByName("1004"));

        friends = OpenFriends(0);
        UITabFriendItem[] rows = Rows<UITabFriendItem>(friends.vkInfiniteScroll).OrderBy(r => r.index).ToArray();
        Assert.Equal(new[] { "1002", "1003" }, rows.Select(r => r.dFriendData.friend_id));
        Assert.True(rows[0].goOnlineTick.activeSelf);
        Assert.False(rows[1].goOnlineTick.activeSelf);
        rows[1].BtDeleteItemClick();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 1, 3000));
        Assert.Null(SfsChessManager.Instance.GetBuddyByName("1003"));
        Assert.False(DatabaseManager.Instance.CheckIsFriend("1003"));
    }

    [Fact]
    public void FriendsRejectAnInvitationWithoutMakingABuddy()
    {
        SignIn();
        TabLCommunityFriend friends = OpenFriends(2);
        Rows<UITabFriendItem>(friends.vkInfiniteScroll).Single().BtCancelItemClick();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 0, 3000));
        Assert.Contains("status=0", server.server.requests.Single(r => r.path == "/api/friendAccept").body);
        Assert.Null(SfsChessManager.Instance.GetBuddyByName("1004"));
    }

    [Fact]
    public void QRCodeMineSavedToTheGalleryReadsBackAsMyPlayer()
    {
        SignIn();
        TabLCommunityFriend friends = OpenFriends(0);
        int scanners = Object.FindObjectsOfType<UIQRCodeScanner>().Length;
        friends.BtQRCodeClickListener();
        Assert.Equal(scanners + 1, Object.FindObjectsOfType<UIQRCodeScanner>().Length);
        UIQRCodeScanner scanner = friends.uiQRCodeScanner;
        PlayerLoop.RunFrames(3);
        Assert.True(scanner.goBlackPlane.activeSelf);
        Assert.False(scanner.goPopup.activeSelf);
        scanner.BtMyQRCodeClickListener();
        LQRCode myCode = Layer<LQRCode>();
        Assert.Equal("@Khach1001", myCode.txtName.text);

        // He saves his code to the gallery, and the scanner reads it back from the picture: his own player.
        myCode.BtSaveClickListener();
        Assert.Contains(Path.Combine(dataPath, "persistent", "Gallery", "TuongKy", "rqcode_1001"), Layer<LPopup>().txtContent.text);
        Layer<LPopup>().BtOkClickListener();
        myCode.BtCloseClickListener();
        friends.BtQRCodeClickListener();
        scanner = friends.uiQRCodeScanner;
        PlayerLoop.RunFrames(3);
        scanner.BtReadQRCodeClickListener();
        Assert.True(PlayerLoop.RunUntil(() => !scanner, 300));
        Assert.Equal("1001", Layer<LUserDetail>().txtUserId.text);
        Assert.True(PlayerLoop.RunUntil(() => Layer<LUserDetail>().uiPlayerInfo.txtName.text == "Khach1001", 3000));
    }

    /// <summary>The community's clan tab, opened from the menu bar and its tab button.</summary>
    static TabLCommunityClan OpenClans()
    {
        MenuBarController.Instance.OpenTabFriend(0);
        LCommunity community = Layer<LCommunity>();
        community.tabSlide.Init(0);
        community.OnTabChange();
        return community.tabClan;
    }

    [Fact]
    public void ClansListInfoBuyATableMembersNoticeRoomsTableAndCreate()
    {
        SignIn();
        TabLCommunityClan clans = OpenClans();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabClanMenuItem>(clans.tabClanMenu).Length == 2, 3000));
        UITabClanMenuItem mine = Rows<UITabClanMenuItem>(clans.tabClanMenu).Single(r => r.txtClanId.text == "ID: SH501");
        Assert.Equal("Kỳ Hội Sông Hàn  [CLAN_MASTER]", mine.txtClanName.text);

        mine.BtItemClickListener();
        TabClanMain main = clans.tabClanMain;
        Assert.True(PlayerLoop.RunUntil(() => main.gameObject.activeSelf, 3000));
        Assert.Equal("Kỳ Hội Sông Hàn | SH501", main.txtClanName.text);
        Assert.Equal("Chào mừng", main.txtDesc.text);
        UITabClanMainItem[] rooms = Rows<UITabClanMainItem>(main._roomScroll).OrderBy(r => r.clanRoomData.index).ToArray();
        Assert.Equal(3, rooms.Length);
        Assert.True(rooms[0].goBtEdit.activeSelf);
        Assert.True(rooms[1].goBtSetting.activeSelf);

        main.BtBuyMoreTableClickListener();
        LClanBuyTable buy = Layer<LClanBuyTable>();
        Assert.Equal(VKSdk.VKCommon.ConvertStringMoney(20000), buy.txtGold.text);
        buy.BtBuyClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabClanMainItem>(main._roomScroll).Length == 4, 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/clanBuyTable" && r.body == "clan_id=501&item_by=3");
        Assert.Equal(30000, DatabaseManager._user.gold_money);
        Assert.Equal("4", main.txtTableNumber.text);
        Assert.True(Rows<UITabClanMainItem>(main._roomScroll).Single(r => r.clanRoomData.index == 1).goBtEdit.activeSelf);
        Assert.Equal(VKSdk.VKCommon.ConvertStringMoney(50000), buy.txtGold.text);
        Layer<LPopup>().BtOkClickListener();
        buy.BtCloseClickListener();

        main.BtMemberClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabClanMemberItem>(clans.tabClanMember).Length == 2, 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/clanMemberList" && r.query.Contains("row_number=20&clan_id=501"));
        Assert.Contains(Rows<UITabClanMemberItem>(clans.tabClanMember), r => r.dClanMember.display_name == "Khach1001  [CLAN_MASTER]");
        clans.tabClanMember.BtBackClickListener();

        main.BtEditNoticeClickListener();
        LClanEditNotice notice = Layer<LClanEditNotice>();
        Assert.Equal("Chào mừng", notice.inpNotiIn.text);
        notice.inpNotiIn.text = "Tối nay thi đấu";
        notice.BtUpdateClickListener();
        Assert.True(PlayerLoop.RunUntil(() => main.txtDesc.text == "Tối nay thi đấu", 3000));

        rooms = Rows<UITabClanMainItem>(main._roomScroll).OrderBy(r => r.clanRoomData.index).ToArray();
        rooms[1].BtSettingClickListener();
        Layer<LClanRoomSetting>().BtSaveConfigClickListener();
        Assert.True(PlayerLoop.RunUntil(() => rooms[1].goBtEdit.activeSelf, 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/clanRoomConfig" && r.body.Contains("id_room=2"));

        rooms[0].BtItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => SmartFoxServer.Rooms.Exists(r => r.Name == "clan501_1"), 3000));

        main.BtBackClickListener();
        clans.tabClanMenu.BtCreateClanClickListener();
        LCreateClan create = Layer<LCreateClan>();
        Assert.Equal("1", create.txtNumber.text);
        create.inpDisplayname.text = "Kỳ Hội Mới";
        int lists = Requests("clanList");
        // A name the server refuses leaves the form open and the clans as they were.
        string registered = server.Read("api/clanRegister.json");
        server.Write("api/clanRegister.json", "{ \"status\": 1, \"message\": \"Tên đã có\" }");
        create.BtCreateClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Requests("clanRegister") == 1, 3000));
        PlayerLoop.RunFrames(10);
        Assert.True(Layer<LCreateClan>() == create && Requests("clanList") == lists);
        server.Write("api/clanRegister.json", registered);
        create.BtCreateClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Layer<LCreateClan>() == null && Requests("clanList") > lists, 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/clanRegister" && r.body.Contains("clan_name="));
    }

    [Fact]
    public void ClanCreationRefusedWithoutACardOrAGoodName()
    {
        string bag = server.Read("api/userBag.json");
        server.Write("api/userBag.json", bag.Replace("callania.tuongky.clancard", "callania.tuongky.other"));
        SignIn();
        OpenClans().tabClanMenu.BtCreateClanClickListener();
        LCreateClan create = Layer<LCreateClan>();
        Assert.Equal("0", create.txtNumber.text);
        create.inpDisplayname.text = "Kỳ";
        create.BtCreateClickListener();
        Assert.Equal("1_CLAN/SU_DISPLAYNAME_MIN", VKNotifyController.Instance.txtNotify.text);
        create.inpDisplayname.text = "Kỳ Hội Mới";
        create.BtCreateClickListener();
        Assert.Equal("1_CLAN/CL_CARD_NOT_ENOUGHT", Layer<LPopup>().txtContent.text);
        PlayerLoop.RunFrames(10);
        Assert.Equal(0, Requests("clanRegister"));
    }

    [Fact]
    public void ClanLinkOpensThatClanAndFollowsIt()
    {
        SignIn();
        Assert.Equal(AutoActionType.CLAN, ThisGameManager.OpenActionFromDynamicLink(ThisGameManager.GetLongActionLink("501", AutoActionType.CLAN).Split('?')[1]));
        TabClanMain main = Layer<LCommunity>().tabClan.tabClanMain;
        Assert.True(PlayerLoop.RunUntil(() => main.gameObject.activeSelf && main.goFollowed.activeSelf, 3000));
        Assert.Equal("Kỳ Hội Sông Hàn | SH501", main.txtClanName.text);
        Assert.Contains(server.server.requests, r => r.path == "/api/clanInfo" && r.query == "?clan_id=501");
        Assert.Contains(server.server.requests, r => r.path == "/api/clanMemberFollow" && r.body == "clan_id=501");
    }
}
