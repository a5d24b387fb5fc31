/*
 * Tracks ad views against a reward list whose last entry is the goal.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DEventDailyAds
{
    public List<DEventDailyAdsReward> rewards;
    public int ads_count;

    public bool IsNotice()
    {
        // False with no rewards; otherwise true while ads_count is below the last reward's ads.
        return rewards != null && rewards.Count > 0 && rewards[rewards.Count - 1].ads > ads_count;
    }

    public int Max()
    {
        if (rewards != null && rewards.Count > 0)
        {
            return rewards[rewards.Count - 1].ads;
        }
        return 0;
    }

    public string GetItemCurrentAds()
    {
        if (rewards != null && rewards.Count > 0)
        {
            // Exact match only: with rewards at 1, 3 and 5 ads, a count of 3 gives the second item
            // and a count of 2 gives null.
            DEventDailyAdsReward reward = rewards.FirstOrDefault(a => a.ads == ads_count);
            if (reward != null)
            {
                return reward.item;
            }
        }
        return null;
    }
}
