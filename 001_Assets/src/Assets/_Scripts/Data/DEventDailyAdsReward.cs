/// <summary>
/// Pairs an ad-view count with the reward item granted at that count.
/// </summary>
public class DEventDailyAdsReward
{
    public int ads;
    public string item;
}
