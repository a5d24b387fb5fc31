/*
 * Shows daily rewards earned by watching ads. Init builds one row per reward tier from
 * DatabaseManager._evDailyAds and sets the progress text. The watch button asks for a rewarded ad
 * tagged "dailyads". When that ad reports a reward, the receive request is sent, and its OK
 * response refreshes counts, applies gold, grants items and opens LReward. StartLayer must run
 * before Init because it creates the row list.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk.UI;
using TMPro;
using LitJson;
using VKSdk.Notify;
using VKSdk;
using VKSdk.WebService;

public class LEventDailyAds : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goItemPrefab;
    public GameObject goItemContent;

    [Space(20)]
    public GameObject goButtonWatch;

    [Space(20)]
    public TMP_Text txtAdsCount;
    /// <summary>
    /// Set by Init from _evDailyAds.Max() and read by LoadAdsCount; it is 0 until Init runs.
    /// </summary>
    int max;
    List<UILEventDailyAdsItem> uiItems;

    public override void StartLayer()
    {
        base.StartLayer();
        // Created once per layer. Init only appends to it.
        uiItems = new List<UILEventDailyAdsItem>();
    }
    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);
    }
    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }
    public override void EnableLayer()
    {
        base.EnableLayer();
    }
    public override void DisableLayer()
    {
        base.DisableLayer();
    }
    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);
    }
    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        Close();
    }
    public void BtWatchVideoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // ShowAdReward returns false when no ad could be shown, and the player gets a notification
        // instead.
        if (!VKAdsManager.Instance.ShowAdReward("dailyads"))
        {
            VKNotifyController.Instance.AddNotify("0_Ads/ADNOT_LOAD_YET", VKNotifyController.TypeNotify.Other);
        }
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "eventDailyAdsReceive":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Reads the updated ads_count, so the text, the button and every row's tick
                    // move together.
                    LoadAdsCount();
                    uiItems.ForEach(o => o.LoadAds(DatabaseManager._evDailyAds.ads_count));
                    DPaymentDone dBuy = JsonMapper.ToObject<DPaymentDone>(data);
                    // A missing or non-numeric money value leaves newGold at 0, so only a positive
                    // amount updates the gold.
                    long newGold = 0;
                    long.TryParse(dBuy.money, out newGold);
                    if (newGold > 0)
                    {
                        DatabaseManager.Instance.UpdateUserGold(newGold, false);
                    }
                    // Rewards for the current ads count. An empty string grants no items and opens
                    // no reward layer.
                    string rewardJson = DatabaseManager._evDailyAds.GetItemCurrentAds();
                    if (!string.IsNullOrEmpty(rewardJson))
                    {
                        List<DRewardItem> rewards = DatabaseManager.Instance.AddUserItemFromReward(rewardJson);
                        if (rewards != null && rewards.Count > 0)
                        {
                            LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                            lReward.Init(rewards, "");
                        }
                    }
                    VKAnalytics.TrackFirst("first_event_dailyads");
                    VKAnalytics.TrackNoParam("dailyads_received","common");
                    SfsChessManager.Instance.SFSSendReloadUserInfo();
                }
                break;
        }
    }

    public void OnAdsResponse(string code, bool isRewarded)
    {
        // Unrewarded closes and other ad codes are ignored. The loading shown here is hidden in
        // the "eventDailyAdsReceive" response.
        if (isRewarded && code == "dailyads")
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendEventDailyAdsReceiveRequest();
        }
    }

    public void Init(DEventItem dEvent)
    {
        // When _evDailyAds is null no rows are built and max keeps its old value.
        if (DatabaseManager._evDailyAds != null)
        {
            max = DatabaseManager._evDailyAds.Max();
            LoadAdsCount();
            DEventDailyAdsReward dReward;
            for (int i = 0; i < DatabaseManager._evDailyAds.rewards.Count; i++)
            {
                dReward = DatabaseManager._evDailyAds.rewards[i];
                UILEventDailyAdsItem uiItem = VKCommon.CreateGameObject<UILEventDailyAdsItem>(goItemPrefab, goItemContent, true);
                uiItem.LoadData(dReward, DatabaseManager._evDailyAds.ads_count);
                uiItems.Add(uiItem);
            }
        }
    }
    void LoadAdsCount()
    {
        // For example, with ads_count 2 and max 5 the text gets " (2/5)". The watch button hides
        // once the count reaches max.
        txtAdsCount.text = string.Format(VKLanguage.GetI2LanguageTranslation("0_Event/DAILY_ADS_COUNT"), " (" + DatabaseManager._evDailyAds.ads_count + "/" + max + ")");
        goButtonWatch.SetActive(DatabaseManager._evDailyAds.ads_count < max);
    }
}
