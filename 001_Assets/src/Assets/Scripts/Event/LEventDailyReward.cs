/*
 * Shows the daily reward event popup. Init takes the event data, records that the popup was shown,
 * and lays out one pooled reward cell per day, with past days marked received and the current day
 * highlighted. A claim sends a request right away, or, for the x2 button, after a rewarded video
 * completes (or at once when no video can start). The response handler grants gold and items,
 * opens the reward layer and closes this one. ShowLayer registers the web service and ads
 * listeners and HideLayer removes them, so responses are handled only while the layer is shown; a
 * native ad is shown if one is ready, otherwise a coroutine polls for one.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using LitJson;


//***********************************************
public class LEventDailyReward : VKLayer
{
    //========================================================
    [Space(20)]
    [Header("===========================================================")]
    public VKAdsNativeUI adNativeUI;

    [Space(20)]
    public GameObject goItemPrefab;
    public GameObject goItemContent;
    [Space(20)]
    public GameObject goBtReceive;
    public GameObject goBtReceiveX2;
    public GameObject goReceived;
    [Space(20)]
    public Color cReceived;

    [Space(20)]
    public List<UILRewardItem> uiItems;
    //========================================================
    private DEventDailyReward dDailyReward;
    //========================================================
    override public void StartLayer()
    {
        base.StartLayer();
       
    }

    override public void ShowLayer()
    {
        base.ShowLayer();

        //Register
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);


        ShowNativeAds();
    }

    override public void ReloadLayer()
    {
        base.ReloadLayer();
    }

    override public void EnableLayer()
    {
        base.EnableLayer();
        adNativeUI.Enable();
    }

    override public void DisableLayer()
    {
        base.DisableLayer();
        adNativeUI.Disable();
    }

    override public void HideLayer()
    {
        base.HideLayer();
        // The polling coroutine is stopped before the ad is hidden so it cannot show a native ad
        // again after the layer is gone.
        StopWaitShowAds();
        HideNativeAds();
        //Remove Listen
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);



        ClearUI();
    }
    //========================================================
    #region SubClass Functions

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtReceivedClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendEventDailyRewardReceivedRequest(false);
    }

    public void BtReceiveX2ClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // ShowAdReward returning false means no rewarded ad was started, so the claim is sent at
        // once with the same true flag; when an ad does start, the request is sent from
        // OnAdsResponse instead.
        if (!VKAdsManager.Instance.ShowAdReward("dailygiftx2"))
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendEventDailyRewardReceivedRequest(true);
        }
    }
    #endregion
    //========================================================
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus eStatus = (VKWebServiceStatus)wstatus;
        //==================
        if (code == "eventDailyRewardReceived")
        {
            // Loading is hidden for any status because ShowLoading was called before every request
            // this handler answers; other response codes are ignored.
            VKLayerController.Instance.HideLoading();
            if (eStatus == VKWebServiceStatus.OK)
            {
                // The cached event data is marked received before closing, so a later LoadData
                // with the same object shows the received state.
                dDailyReward.received = true;
                Close();

                DPaymentDone dPayment = JsonMapper.ToObject<DPaymentDone>(data);
                long vm = 0;
                // A missing or unparseable money value leaves vm at 0, so no gold update happens.
                long.TryParse(dPayment.money, out vm);
                if (vm > 0)
                {
                    DatabaseManager.Instance.UpdateUserGold(vm);
                }
                if (!string.IsNullOrEmpty(dPayment.list_item))
                {
                    // A non-empty money_add other than "0" is merged into the item string: it is
                    // appended after a comma when list_item contains a dash, otherwise it replaces
                    // list_item; nothing is processed unless list_item was non-empty before this
                    // merge.
                    if (!string.IsNullOrEmpty(dPayment.money_add) && !dPayment.money_add.Equals("0"))
                    {
                        if (dPayment.list_item.Contains("-"))
                        {
                            dPayment.list_item += "," + dPayment.money_add;
                        }
                        else
                        {
                            dPayment.list_item = dPayment.money_add;
                        }
                    }
                    List<DRewardItem> rList = DatabaseManager.Instance.AddUserItemFromReward(dPayment.list_item);
                    // The reward layer opens only when at least one item was added.
                    if (rList != null && rList.Count > 0)
                    {
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(rList, "");
                    }
                }

                VKAnalytics.TrackFirst("first_event_dailyreward");
                VKAnalytics.TrackCount("dailyreward_received", 30, 2);
                SfsChessManager.Instance.SFSSendReloadUserInfo();
            }
        }
    }

    /// <summary>
    /// Sends the x2 claim only for a rewarded result carrying the code used by
    /// BtReceiveX2ClickListener; unrewarded or other-code results are ignored.
    /// </summary>
    public void OnAdsResponse(string code, bool isRewarded)
    {
        if (isRewarded && code == "dailygiftx2")
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendEventDailyRewardReceivedRequest(true);
        }
    }
    //========================================================


    public void Init(DEventDailyReward dDailyReward)
    {
        // All pooled cells are hidden first; LoadData then reloads one cell per reward day.
        ClearUI();
        this.dDailyReward = dDailyReward;
        DatabaseManager._items.UpdateServerTime();
        // Stores the server time as the moment the popup of type "2" was shown and saves it
        // locally.
        DatabaseManager._userCache.SetEventShowPopupedByType("2", DatabaseManager._items.timeServer);
        DatabaseManager.Instance.SaveLocalData();

        LoadData();
    }
    //========================================================
    private void LoadData()
    {
        List<DRewardItem> dRwItems = ThisGameManager.GetRewardsFromString(dDailyReward.item);
        for (int rw = 0; rw < dRwItems.Count; rw++)
        {
            UILRewardItem ui = null;
            if (rw < uiItems.Count)
            {
                ui = uiItems[rw];
            }
            else
            {
                ui = VKCommon.CreateGameObject<UILRewardItem>(goItemPrefab, goItemContent);
                uiItems.Add(ui);
            }
            // Each cell's name is overwritten with a translated day label numbered from 1, so
            // index 0 is day 1.
            dRwItems[rw].produc_name = VKLanguage.GetI2LanguageTranslation("DAY") + " " + (rw + 1).ToString();
            ui.LoadItem(dRwItems[rw]);
            // Days with an index below current count as already claimed.
            ui.SetReceived(rw < dDailyReward.current);
        }
        if (!dDailyReward.received)
        {
            // Only while today's reward is unclaimed does the cell at index current get the
            // translated today label and highlight.
            uiItems[dDailyReward.current].txtName.text = VKLanguage.GetI2LanguageTranslation("TODAY");
            uiItems[dDailyReward.current].SetToDay(true);
        }
        // current / 4 is integer division, so pY groups days by fours and is capped at maxY +
        // 0.52. Example: 30 days give maxY = 30 / 4 - 4 = 3; current 9 gives pY = 2 and iY = 2 *
        // 25 + 2 * 280 = 610, while current 20 gives pY = 5 > 3, so pY = 3.52 and iY = 1073.6.
        float pY = dDailyReward.current / 4;
        int maxY = dRwItems.Count / 4 - 4;
        if (pY > maxY)
        {
            pY = maxY + 0.52f;
        }
        float iY = pY * 25 + pY * 280;
        goItemContent.transform.localPosition = new Vector3(goItemContent.transform.localPosition.x, iY, 0);

        // Once claimed, both claim buttons are hidden and the received marker is shown.
        if (dDailyReward.received)
        {
            goBtReceive.SetActive(false);
            goBtReceiveX2.SetActive(false);
            goReceived.SetActive(true);
        }
        else
        {
            goReceived.SetActive(false);
            goBtReceive.SetActive(true);
            // The x2 button appears only when a video ad is available, and the normal button then
            // moves to x = -155; otherwise it is centered at x = 0.
            if (VKAdsManager.Instance.IsHaveVideoAds())
            {
                goBtReceiveX2.SetActive(true);
                goBtReceive.transform.localPosition = new Vector3(-155, goBtReceive.transform.localPosition.y , 0);
            }
            else
            {
                goBtReceiveX2.SetActive(false);
                goBtReceive.transform.localPosition = new Vector3(0, goBtReceive.transform.localPosition.y, 0);
            }
        }
        
    }

    public void ClearUI()
    {
        // Cells are only deactivated, not destroyed, so the next LoadData can reuse the pool.
        uiItems.ForEach(a => a.gameObject.SetActive(false));
    }

    #region Ads Method
    public void ShowNativeAds()
    {
        // With no native ad ready yet, a polling coroutine retries instead.
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
        }
        else
        {
            StartWaitShowAds();
        }
    }

    public void HideNativeAds()
    {
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.HideAds();
            adNativeUI.gameObject.SetActive(false);
        }
    }

    IEnumerator ieWaitLoadNativeAds;
    
    void StartWaitShowAds()
    {
        // Any running poll is stopped first so that starting a new one does not leave the old one
        // running.
        StopWaitShowAds();
        ieWaitLoadNativeAds = WaitToLoadNativeAds();
        StartCoroutine(ieWaitLoadNativeAds);
    }

    public void StopWaitShowAds()
    {
        if (ieWaitLoadNativeAds != null)
        {
            StopCoroutine(ieWaitLoadNativeAds);
            ieWaitLoadNativeAds = null;
        }
    }

    /// <summary>
    /// Waits for the end of the frame, then checks once per second while the ad UI is inactive. max
    /// starts at 30 and the loop breaks once it drops below 0, so there are at most 32 checks over
    /// about 31 seconds; if the ad UI is already active, nothing is polled.
    /// </summary>
    IEnumerator WaitToLoadNativeAds()
    {
        yield return new WaitForEndOfFrame();
        int max = 30;
        if (!adNativeUI.gameObject.activeSelf)
        {
            while (true)
            {
                if (!adNativeUI.gameObject.activeSelf && VKAdsManager.Instance.IsHaveNativeAds())
                {
                    ShowNativeAds();
                    break;
                }
                if (max < 0)
                {
                    break;
                }
                max--;
                yield return new WaitForSeconds(1);
            }
        }
        // Clearing the handle on exit lets StopWaitShowAds skip a coroutine that has already
        // ended.
        ieWaitLoadNativeAds = null;
    }

    #endregion
    //========================================================

}
