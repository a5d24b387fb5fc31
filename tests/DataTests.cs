using System;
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

    [Fact]
    public void BagItemsTakeTheirKindAndExpiryFromTheServerTime()
    {
        var bag = JsonMapper.ToObject<DBagList>(
            "{\"time_server\":\"2024-03-01 10:00:00\",\"data\":[" +
            "{\"img_id\":\"renamecard\",\"product_type_id\":\"7\",\"time_expire\":\"3\"}," +
            "{\"img_id\":\"vip7\",\"product_type_id\":\"6\",\"time_expire\":\"2024-03-02 10:00:00\"}]}");
        bag.LoadData();

        Assert.Equal(ProductType.CARD, bag.data[0].productType);
        Assert.Equal(3, bag.data[0].GetNumber());
        Assert.Equal(ProductType.VIP, bag.data[1].productType);
        Assert.Equal(86400, bag.data[1].GetSecondsExpire(bag.timeServer));
    }

    [Fact]
    public void StoredUserCacheCountsDaysFromTheFirstSignIn()
    {
        var first = new DateTime(2024, 3, 1, 23, 0, 0);
        var cache = new SUserCache();
        cache.AddFirstSignInTime(first);
        cache.AddFirstSignInTime(first.AddDays(3));

        var stored = JsonMapper.ToObject<SUserCache>(JsonMapper.ToJson(cache));

        Assert.False(stored.CheckSignInTimeEnough(first.AddDays(6), 7));
        Assert.True(stored.CheckSignInTimeEnough(first.AddDays(7), 7));
    }
}
