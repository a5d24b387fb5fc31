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

    static T Layer<T>() where T : VKLayer
    {
        Assert.True(PlayerLoop.RunUntil(() => VKLayerController.Instance.IsLayerExisted(typeof(T).Name), 600), typeof(T).Name);
        return VKLayerController.Instance.GetLayer<T>();
    }

    bool Answered(string path) { return server.server.requests.Any(r => r.path.EndsWith("/" + path)); }

    [Fact]
    public void StatisticsComputeLoseCountAndWinRateFromPlayerInfo()
    {
        StartSignedIn(server);
        MenuBarController.Instance.OpenTabUserInfo(0);
        LUserInfo userInfo = Layer<LUserInfo>();
        Assert.True(PlayerLoop.RunUntil(() => userInfo.tabStatistic.txtWinRate.text == "60.0%", 600));
        Assert.Equal("5", userInfo.tabStatistic.txtTotalLose.text);
    }
}
