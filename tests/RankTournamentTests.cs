using System.Linq;
using UnityEngine;
using VKSdk.UI;
using Xunit;

/// <summary>Rankings, tournaments and the defense arena from the program's start.</summary>
public class RankTournamentTests : GameTest
{
    readonly TestServer server = new TestServer();

    public RankTournamentTests() { CommunityTests.FreshProgram(); }

    public override void Dispose()
    {
        base.Dispose();
        server.Dispose();
    }

    static T Layer<T>() where T : VKLayer { return VKLayerController.Instance.GetLayer<T>(); }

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
}
