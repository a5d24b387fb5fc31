using LitJson;
using Xunit;

/// <summary>The configs of the version file.</summary>
public class DataConfigTests : GameTest
{
    [Fact]
    public void ClanRoomsOfferShortTurnsTooAndLeaveTheNormalConfig()
    {
        var svc = JsonMapper.ToObject<SVersionConfig>(
            "{\"createRoomConfig\":{\"gameTimes\":[600],\"turnTimes\":[60,120],\"addTimes\":[0],\"overTimes\":[30]}}");
        var clan = svc.createRoomConfig.GetClanConfig();

        Assert.Equal(new[] { 60, 120, 10, 5 }, clan.turnTimes);
        Assert.Equal(new[] { 60, 120 }, svc.createRoomConfig.turnTimes);
        Assert.Same(clan, svc.createRoomConfig.GetClanConfig());
    }
}
