using System.Linq;
using Sfs2X;
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Requests;
using UnityEngine;
using VKSdk.UI;
using Xunit;

/// <summary>Rankings, tournaments and the defense arena from the program's start.</summary>
public class RankTournamentTests : GameTest
{
    readonly TestServer server = new TestServer();

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }


    static UILRankItem[] RankRows(LRank rank)
    {
        return rank.vkInfiniteScroll.GetComponentsInChildren<UILRankItem>().OrderBy(r => int.Parse(r.txtRank.text)).ToArray();
    }

    [Fact]
    public void RankingsListThePlayersInOrderWithMyOwnRow()
    {
        CommunityTests.SignIn(server);
        MenuBarController.Instance.OpenTabRank();
        LRank rank = Layer<LRank>();
        Assert.True(PlayerLoop.RunUntil(() => RankRows(rank).Length == 3, 3000));
        Assert.Equal(new[] { "Cao Thủ Pháo", "Pháo Đầu", "Xe Ngựa" }, RankRows(rank).Select(r => r.uIPlayerInfo.txtName.text));
        Assert.Equal("1350", RankRows(rank)[0].uIPlayerInfo.txtElo.text);
        Assert.True(rank.uiRankMe.gameObject.activeSelf);
        Assert.Equal("Khach1001", rank.uiRankMe.uIPlayerInfo.txtName.text);

        // A friend's row: his card offers no friend request, and removes him.
        RankRows(rank)[0].BtItemClickListener();
        LUserDetail detail = Layer<LUserDetail>();
        Assert.True(PlayerLoop.RunUntil(() => detail.txtWinRate.text == "55.0%", 3000));
        Assert.False(detail.btAdd.gameObject.activeSelf);
        detail.BtDeleteFriendClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => detail.btAdd.gameObject.activeSelf, 3000));
        Assert.Contains("friend_id=1002", server.server.requests.Single(r => r.path == "/api/friendDelete").body);
        detail.Close();

        rank.vkTabSlide.Init(1);
        rank.OnTabChange();
        Assert.True(PlayerLoop.RunUntil(() => RankRows(rank).Length == 3 && RankRows(rank)[0].uIPlayerInfo.txtElo.text == "1280", 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/rank" && r.query.Contains("playtype=2"));

        rank.vkTabSlide.Init(2);
        rank.OnTabChange();
        Assert.True(PlayerLoop.RunUntil(() => RankRows(rank).Length == 2, 3000));
        UILRankItem mine = RankRows(rank)[1];
        Assert.Equal("Khach1001", mine.uIPlayerInfo.txtName.text);
        Assert.Equal(rank.cBackgrounds[3], mine.uIPlayerInfo.txtName.color);
        Assert.False(rank.uiRankMe.gameObject.activeSelf);
    }

    /// <summary>The tournaments from the menu bar, the first one's rules opened from its row.</summary>
    static LTournament OpenFirstTournament()
    {
        MenuBarController.Instance.OpenTabTournament();
        LTournament tournament = Layer<LTournament>();
        Assert.True(PlayerLoop.RunUntil(() => tournament.tabMenu._tournamentScroll.GetComponentsInChildren<UITabMenuItem>().Length == 2, 3000));
        tournament.tabMenu._tournamentScroll.GetComponentsInChildren<UITabMenuItem>().Single(r => r.txtName.text == "Giải Mùa Hè").ButtonItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => tournament.tabRule.gameObject.activeSelf, 3000));
        return tournament;
    }

    [Fact]
    public void TournamentRegistrationTakesTheFeeAndTheScheduleListsTheMatchesWithAPlayedOnesLog()
    {
        CommunityTests.SignIn(server);
        LTournament tournament = OpenFirstTournament();
        Assert.Equal(VKSdk.VKCommon.ConvertStringMoney("5000"), tournament.tabRule.txtFee.text);
        Assert.StartsWith(VKSdk.VKCommon.FillColorString("2/", VKSdk.VKCommon.HEX_WHITE), tournament.tabRule.txtPlayers.text);
        Assert.True(tournament.tabDetail.goBtRegister.activeSelf);

        tournament.tabDetail.BtRegisterClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => DatabaseManager._user.gold_money == 45000, 3000));
        Assert.StartsWith(VKSdk.VKCommon.FillColorString("3/", VKSdk.VKCommon.HEX_WHITE), tournament.tabRule.txtPlayers.text);
        Assert.False(tournament.tabDetail.goBtRegister.activeSelf);
        Assert.Contains(tournament._tournament.users, u => u.userid == "1001");

        tournament.tabDetail.vkTabSlide.Init(2);
        tournament.tabDetail.OnTabChange();
        TabLTournamentMatch schedule = tournament.tabMatch;
        Assert.True(PlayerLoop.RunUntil(() => schedule.GetComponentsInChildren<UITabMatchMatchItem>().Length == 2, 3000));
        UITabMatchMatchItem first = schedule.GetComponentsInChildren<UITabMatchMatchItem>().First();
        Assert.Equal("Cao Thủ Pháo", first.uiPlayer1.txtName.text);
        Assert.Equal("Xe Ngựa", first.uiPlayer2.txtName.text);
        Assert.Equal("07/06/2025 19:00", first.txtTime.text);
        Assert.Equal(new[] { "TOURNAMENT_GROUP_STAGE", "TOURNAMENT_FINAL" },
            schedule.GetComponentsInChildren<UITabMatchGroupItem>().Select(g => g.txtName.text));

        Assert.True(first.goFullTime.activeSelf);
        first.ButtonItemClickListener();
        TabLTournamentMatchInfo info = tournament.tabMatchInfo;
        Assert.True(PlayerLoop.RunUntil(() => info.goLogContent.GetComponentsInChildren<UITabMatchInfoItem>().Length == 1, 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/tournamentMatchLog" && r.query == "?tournament_id=701&room_match_id=801");
        Assert.Equal(new[] { "1", "0", "FULLTIME" }, new[] { info.txtPoint1.text, info.txtPoint2.text, info.txtLive.text });
        Assert.Equal(info.cTicks[0], info.goLogContent.GetComponentInChildren<UITabMatchInfoItem>().imgTicks[0].color);
    }

    [Fact]
    public void TournamentRoomsListTheGameServersRoomsUnderTheirTournamentAndARowOpensItsGame()
    {
        SFSObject details = new SFSObject();
        details.PutUtfString("roomName", "Bảng A");
        details.PutBool("isTournament", true);
        details.PutInt("tournamentId", 701);
        details.PutUtfString("tournamentName", "Giải Mùa Hè");
        string[] players = { "1002", "1003" };
        for (int i = 0; i < players.Length; i++)
        {
            SFSObject player = new SFSObject();
            player.PutUtfString("userName", players[i]);
            player.PutUtfString("displayName", i == 0 ? "Pháo" : "Xe Ngựa");
            details.PutSFSObject("player" + (i + 1), player);
        }
        RoomSettings settings = new RoomSettings("tournament701_901") { GroupId = "tournaments", IsGame = true, MaxUsers = 2, MaxSpectators = 100 };
        Room room = ServerRoom(settings, details, players.Select(SmartFoxServer.Login).ToArray());

        CommunityTests.SignIn(server);
        MenuBarController.Instance.OpenTabTournament();
        TabLTournamentMenu menu = Layer<LTournament>().tabMenu;
        menu.vkListTab.Init(1);
        menu.OnListTabChange();
        Assert.True(PlayerLoop.RunUntil(() => menu._matchScroll.GetComponentsInChildren<UILLobbyRoom>().Length == 1, 3000));
        UILLobbyRoom row = menu._matchScroll.GetComponentsInChildren<UILLobbyRoom>().Single();
        Assert.Equal(new[] { "Pháo", "Xe Ngựa" }, new[] { row.uiPlayer1.txtName.text, row.uiPlayer2.txtName.text });
        Assert.Equal("Giải Mùa Hè", menu._matchScroll.GetComponentInChildren<UILLobbyTitle>().txtTitle.text);
        Assert.Contains(row.uiItem, menu.uiMatchItems);

        row.ButtonItemClickListener();
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsCurrentLayer("LGamePlay") && room.UserList.Any(u => u.Name == "1001"), 3000));
        Assert.False(SmartFoxServer.GetUser("1001").IsPlayer);
    }

    [Fact]
    public void TournamentRegistrationRefusedChangesNothing()
    {
        server.Write("api/tournamentRegister.json", "{ \"status\": 1, \"message\": \"Hết hạn đăng ký\" }");
        CommunityTests.SignIn(server);
        LTournament tournament = OpenFirstTournament();
        tournament.tabDetail.BtRegisterClickListener();
        Layer<LPopup>().BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => server.server.requests.Exists(r => r.path == "/api/tournamentRegister"), 3000));
        PlayerLoop.RunFrames(10);
        Assert.Equal(50000, DatabaseManager._user.gold_money);
        Assert.Equal(2, tournament._tournament.users.Count);
        Assert.True(tournament.tabDetail.goBtRegister.activeSelf);
    }

    [Fact]
    public void DefenseArenaConfirmingUsesACard()
    {
        CommunityTests.SignIn(server);
        // A banned viewer of a defense arena asks to play again (LGamePlay opens the confirm).
        var confirm = (LDefenseArenaConfirm)VKLayerController.Instance.ShowLayer("LDefenseArenaConfirm");
        Assert.Equal("1", confirm.txtNumber.text);
        Assert.True(confirm.goBtOK.activeSelf);
        confirm.BtOkClickListener();
        Assert.True(PlayerLoop.RunUntil(() => Layer<LDefenseArenaConfirm>() == null, 3000));
        Assert.Contains(server.server.requests, r => r.path == "/api/cotheUseItem" && r.body == "shopid=7");
        Assert.Equal(0, DatabaseManager.Instance.GetBagItemContain(ProductType.CARD, "callania.tuongky.defensearena").GetNumber());
        Assert.Contains(Sfs2X.SmartFoxServer.Requests, r => r is Sfs2X.Requests.ExtensionRequest e && e.Command == "removeBanId");

        confirm = (LDefenseArenaConfirm)VKLayerController.Instance.ShowLayer("LDefenseArenaConfirm");
        Assert.True(confirm.goBtBuyMore.activeSelf);
        confirm.BtBuyMoreClickListener();
        LDefenseArenaPackage packages = Layer<LDefenseArenaPackage>();
        Assert.Equal(new[] { "x3", "x10" }, packages.uiPacks.Select(p => p.txtReward.text));
        Assert.True(PlayerLoop.RunUntil(() => packages.txtGaoCallania.text == "100.000", 3000));
    }
}
