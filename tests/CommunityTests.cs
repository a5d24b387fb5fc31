using System.Linq;
using Sfs2X;
using UnityEngine;
using VKSdk.Notify;
using VKSdk.QRCode;
using VKSdk.UI;
using Xunit;

/// <summary>The community's jobs from the program's start: friends, the QR code and clans.</summary>
public class CommunityTests : GameTest
{
    readonly TestServer server = new TestServer();

    /// <summary>Each test starts as a fresh program would: the user's local cache that the test before left in the game's
    /// statics would be saved with the sign-in into this test's data (its first sign-in day making the main menu ask to link).</summary>
    public CommunityTests() { FreshProgram(); }

    internal static void FreshProgram() { DatabaseManager._userCache = null; }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    static T Layer<T>() where T : VKLayer { return VKLayerController.Instance.GetLayer<T>(); }

    static T[] Rows<T>(Component list) where T : Component { return list.GetComponentsInChildren<T>(); }

    int Requests(string path) { lock (server.server.requests) return server.server.requests.Count(r => r.path == "/" + path); }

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
        PlayerLoop.RunUntil(() => !VKLayerController.Instance.goLoading.activeSelf && friends.tabSlide.currentIndex == tab, 600);
        PlayerLoop.RunFrames(5);
        return friends;
    }

    [Fact]
    public void FriendsSearchAddAcceptRemoveAndOnline()
    {
        StartSignedIn(server);
        SmartFoxServer.Login("1002");
        TabLCommunityFriend friends = OpenFriends(1);
        friends.BtSearchClickListener();
        Assert.Equal("50_PopupContents/FR_FIND_MINCHAR", VKNotifyController.Instance.txtNotify.text);
        Assert.Equal(0, Requests("userSearch"));

        friends.inpSearch.text = "Pháo";
        friends.BtSearchClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 2, 600));
        UITabFriendItem found = Rows<UITabFriendItem>(friends.vkInfiniteScroll).First(r => r.index == 0);
        Assert.Equal("1005", found.dUserData.userid);
        Assert.True(found.goBtInvite.activeSelf);
        Assert.False(Rows<UITabFriendItem>(friends.vkInfiniteScroll).First(r => r.index == 1).goBtInvite.activeSelf);
        found.BtInviteItemClick();
        Assert.True(PlayerLoop.RunUntil(() => !found.goBtInvite.activeSelf, 600));

        friends = OpenFriends(2);
        UITabFriendItem invitation = Assert.Single(Rows<UITabFriendItem>(friends.vkInfiniteScroll));
        Assert.Equal("1004", invitation.dFriendData.friend_id);
        invitation.BtAcceptItemClick();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 0, 600));
        Assert.NotNull(SfsChessManager.Instance.GetBuddyByName("1004"));
        Assert.Equal(2, DatabaseManager._friends.Count);

        friends = OpenFriends(0);
        UITabFriendItem[] rows = Rows<UITabFriendItem>(friends.vkInfiniteScroll).OrderBy(r => r.index).ToArray();
        Assert.Equal(new[] { "1002", "1003" }, rows.Select(r => r.dFriendData.friend_id));
        Assert.True(rows[0].goOnlineTick.activeSelf);
        Assert.False(rows[1].goOnlineTick.activeSelf);
        rows[1].BtDeleteItemClick();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Rows<UITabFriendItem>(friends.vkInfiniteScroll).Length == 1, 600));
        Assert.Null(SfsChessManager.Instance.GetBuddyByName("1003"));
        Assert.False(DatabaseManager.Instance.CheckIsFriend("1003"));
    }

    [Fact]
    public void QRCodeMineReadsBackAndAPlayersOpensThatPlayer()
    {
        StartSignedIn(server);
        TabLCommunityFriend friends = OpenFriends(0);
        friends.BtQRCodeClickListener();
        UIQRCodeScanner scanner = friends.uiQRCodeScanner;
        Assert.NotNull(scanner);
        PlayerLoop.RunFrames(3);
        Assert.True(scanner.goBlackPlane.activeSelf);
        scanner.BtMyQRCodeClickListener();
        LQRCode myCode = Layer<LQRCode>();
        Assert.Equal("@Khach1001", myCode.txtName.text);
        string link = VKQRCodeDecodeController.DecodeByStaticPic((Texture2D)myCode.imgQRCode.texture);
        Assert.Equal("https://qrlink.example/?action=7&param=1001", link);

        // The camera reads another player's code: the scanner hands its query on.
        Assert.Equal(AutoActionType.PLAYERINFO, ThisGameManager.OpenActionFromDynamicLink(link.Replace("1001", "1002").Split('?')[1]));
        LUserDetail detail = Layer<LUserDetail>();
        Assert.NotNull(detail);
        Assert.Equal("1002", detail.txtUserId.text);
        Assert.True(PlayerLoop.RunUntil(() => detail.txtTotal.text == "40", 600));
        Assert.Equal("12", detail.txtTotalLose.text);
    }
}
