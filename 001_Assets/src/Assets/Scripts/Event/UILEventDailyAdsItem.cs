/*
 * Shows one reward tier: LoadData stores the tier and fills its reward slots, and LoadAds updates
 * the tick and progress whenever the watched count changes.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using VKSdk.UI;
using System;
using VKSdk;

public class UILEventDailyAdsItem : MonoBehaviour
{
    public TMP_Text txtTitle;
    public GameObject goTick;
    public List<UILRewardItem> uiRewards;

    DEventDailyAdsReward dReward;

    public void LoadData(DEventDailyAdsReward data, int curAds)
    {
        dReward = data;
        LoadAds(curAds);
        // Rewards beyond uiRewards.Count are not shown, and slots beyond the reward count keep
        // their earlier state.
        List<DRewardItem> rewards = ThisGameManager.GetRewardsFromString(dReward.item);
        for (int i = 0; i < rewards.Count; i++)
        {
            if (i < uiRewards.Count)
            {
                uiRewards[i].LoadItem(rewards[i]);
                uiRewards[i].gameObject.SetActive(true);
            }
        }       
    }
    public void LoadAds(int curAds)
    {
        goTick.SetActive(dReward.ads <= curAds);
        // Progress is capped at the tier's need. A tier of 3 with curAds 5 shows "(3/3)" with the
        // tick, and curAds 1 shows "(1/3)" without it.
        int showAds = curAds;
        if(dReward.ads <= curAds)
        {
            showAds = dReward.ads;
        }
        txtTitle.text = string.Format(VKLanguage.GetI2LanguageTranslation("0_Event/DAILY_ADS_TITLE"), dReward.ads) + " (" + showAds + "/" + dReward.ads + ")";
    }
}
