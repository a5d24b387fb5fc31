using LitJson;
using Xunit;

/// <summary>The game's data classes, filled from the JSON the server sends as the game parses it.</summary>
public class DataTests : GameTest
{
    [Fact]
    public void BannersWithoutThumbAreDroppedAndTypeGivesTheAction()
    {
        var banners = JsonMapper.ToObject<DBannerList>(
            "{\"data\":[{\"id\":\"1\",\"thumb\":\"a.png\",\"type\":\"8\",\"link\":\"x\"}," +
            "{\"id\":\"2\",\"thumb\":\"\",\"type\":\"1\"},{\"id\":\"3\",\"thumb\":\"c.png\",\"type\":\"news\"}]}");
        banners.Init();

        Assert.Equal(new[] { "a.png", "c.png" }, banners.GetThumbUrls());
        Assert.Equal(AutoActionType.ADS, banners.data[0].actionType);
        Assert.Equal(AutoActionType.NONE, banners.data[1].actionType);
    }
}
