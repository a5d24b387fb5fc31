/*
 * Runs a twelve-slot lucky wheel. Init loads the server's spin data into the buttons, the slot
 * icons and a winners ticker. The spin buttons send a spinDo request that is free, ad-rewarded or
 * paid. OnWebServiceResponse applies the cached gold and free-spin changes, then IESpin animates
 * each returned result. IESpin then totals gold from money slots, shows a jackpot or big-win layer
 * for slots 0 and 6, grants the other items through one reward layer and adds the gold last.
 * ShowLayer and HideLayer pair the web, ads and user-update listeners, and while shown the layer
 * also polls for a native ad.
 */
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LEventLuckySpin : VKLayer
{
    #region VARIABLES

    [Header("===========================================================")]
    [Space(20f)] public VKAdsNativeUI adNativeUI;
    /// <summary>
    /// One UI per wheel slot. IESpin assumes twelve of them, matching its 12-entry count array and
    /// the wrap after 11, and StartLayer writes each one's list position into its index.
    /// </summary>
    [Space(20f)] public List<UILRewardItem> uiRewards;
    /// <summary>
    /// Per-slot counter labels, indexed like uiRewards. A slot's label is filled only once it wins
    /// a second time in the same batch of results.
    /// </summary>
    public List<TMP_Text>                   txtNumbers;
    [Space(20f)] public VKTextValueChange txtGold;
    [Space(20f)] public VKTextRun         vKTextRun;
    [Space(20f)] public TMP_Text          txtBtSpin1;
    public             TMP_Text           txtBtSpin10;
    [Space(10f)] public TMP_Text          txtSpinNumber1;
    public              TMP_Text          txtSpinNumber10;
    [Space(10f)] public TMP_Text          txtPrice1;
    public              TMP_Text          txtPrice10;
    [Space(10f)] public Button            btSpin1;
    public              Button            btSpin10;

    /// <summary>
    /// Ad badges for the x1 and x10 buttons. The spin handlers read their active state to decide
    /// whether to offer a rewarded ad first.
    /// </summary>
    [Space(10f)] public List<GameObject> goAds;

    private DEventLuckySpin dLuckySpin;

    /// <summary>
    /// Slot currently highlighted. It is kept between spins, so each animation starts where the
    /// last one stopped.
    /// </summary>
    private int lastIndex;
    /// <summary>
    /// Gold to deduct and free spins to keep once the pending spinDo request succeeds. The spin
    /// methods set these just before sending, and the response handler resets them to 0 after
    /// applying them.
    /// </summary>
    private int cachePrice;
    private int cacheFree;
    /// <summary>
    /// True while IESpin runs. BtCloseClickListener refuses to close during that time.
    /// </summary>
    private bool isRunning;
    /// <summary>
    /// Set after a rewarded ad so LoadButton stops showing the ad badges. Init resets it.
    /// </summary>
    private bool isAdsViewed;

    private IEnumerator ieWaitLoadNativeAds;

    #endregion

    #region IMPLEMENTS

    public override void StartLayer()
    {
        base.StartLayer();
        for (int i = 0; i < uiRewards.Count; i++)
        {
            // IESpin looks up win counts in its counts array by this index.
            uiRewards[i].index = i;
        }
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);
        DatabaseManager.Instance.AddListener(OnUserUpdate);
        ShowNativeAds();
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
        adNativeUI.Enable();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
        adNativeUI.Disable();
    }

    public override void HideLayer()
    {
        base.HideLayer();
        StopWaitShowAds();
        HideNativeAds();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);
        DatabaseManager.Instance.RemoveListener(OnUserUpdate);
        // This also stops IESpin if it is still running, which skips its end-of-spin gold and item
        // updates.
        StopAllCoroutines();
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // HideLayer stops all coroutines, so closing mid-spin would cut IESpin off before it
        // credits gold and items.
        if (isRunning)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LK_WARNING_RUNNING");
            return;
        }
        Close();
    }

    public void BtHistoryClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetSpinHistoryRequest(0);
    }

    public void BtRuleClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        LTournamentRule.ShowRuleI2("50_PopupContents/LK_RULE");
    }

    public void BtSpinClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // The not-enough-gold popup appears only when no free spin is left and gold is below one
        // spin's price. Choosing OK opens shop tab 0.
        if (dLuckySpin.spin_free <= 0 && DatabaseManager._user.gold_money < dLuckySpin.price_spin)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LK_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", (bool isOk) => 
            {
                if (isOk)
                {
                    MenuBarController.Instance.OpenTabShop(0);
                }
            });
            return;
        }

        if (dLuckySpin.spin_free > 0)
        {
            // With the ad badge shown, a started rewarded ad defers the spin to OnAdsResponse.
            // With the badge hidden, or when ShowAdReward returns false, the free spin is sent at
            // once.
            if(!goAds[0].activeSelf || !VKAdsManager.Instance.ShowAdReward("freespin"))
            {
                SpinFreeOne();
            }
        }
        else
        {
            // Paid single spin: afterwards no free spins remain, and one price is deducted.
            cacheFree = 0;
            cachePrice = dLuckySpin.price_spin;
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendSpinDoRequest(2, 1);
        }
    }

    public void BtSpin10ClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // This blocks only when at most one free spin is left and gold can't cover ten spins. With
        // two or more free spins, the x10 button spends all of them instead of ten.
        if (dLuckySpin.spin_free <= 1 && DatabaseManager._user.gold_money < dLuckySpin.price_spin * 10)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LK_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", (bool isOk) =>
            {
                if (isOk)
                {
                    MenuBarController.Instance.OpenTabShop(0);
                }
            });
            return;
        }

        if (dLuckySpin.spin_free > 1)
        {
            if (!goAds[1].activeSelf || !VKAdsManager.Instance.ShowAdReward("freespinall"))
            {
                SpinFreeAll();
            }
        }
        else
        {
            // Paid ten keeps the current free spin (0 or 1) and deducts ten prices; for example, a
            // price of 500 gives a cachePrice of 5000.
            cacheFree = dLuckySpin.spin_free;
            cachePrice = dLuckySpin.price_spin * 10;
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendSpinDoRequest(2, 10);
        }
    }

    public void BtCloseAdNativeClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        HideNativeAds();
    }

    #endregion

    #region EVENTS

    public void OnAdsResponse(string code, bool isRewarded)
    {
        // An unrewarded ad sends nothing, so the player must press the button again.
        if (isRewarded)
        {
            if (code == "freespin")
            {
                isAdsViewed = true;
                SpinFreeOne();
            }
            else if (code == "freespinall")
            {
                isAdsViewed = true;
                SpinFreeAll();
            }
        }
    }

    public void OnUserUpdate(DUserInfoShort uInfo)
    {
        txtGold.UpdateNumber(uInfo.gold_money);
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        var status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "spinDo":
            {
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Captures whether this was a free spin before cacheFree overwrites the count.
                    // Paid spins give 0, and free spins give the count from before spinning.
                    int spin_free = cachePrice > 0 ? 0 : dLuckySpin.spin_free;
                    // Deducts the cached price from the local balance; it is 0 for free spins.
                    DatabaseManager.Instance.UpdateUserGold(DatabaseManager._user.gold_money - cachePrice);
                    dLuckySpin.spin_free = cacheFree;
                    List<DEventLuckySpinResult> results = JsonMapper.ToObject<List<DEventLuckySpinResult>>(data);

                    StartSpin(results);
                    cacheFree = 0;
                    cachePrice = 0;

                    // On the free-spin path, using the last free spin marks event "99" as received
                    // and clears its notice. Button labels are then refreshed for the new count.
                    if (spin_free > 0)
                    {
                        if (dLuckySpin.spin_free <= 0)
                        {
                            DatabaseManager._userCache.SetEventReceivedByType("99", DatabaseManager._items.timeServer);
                            MenuBarController.Instance.EventCheck();
                            LEvent lEvent = VKLayerController.Instance.GetLayer<LEvent>();
                            if (lEvent != null)
                            {
                                lEvent.ShowNotify("99", false);
                            }
                        }
                        LoadButton();
                        VKAnalytics.TrackFirst("first_spin_free");
                    }
                    else
                    {
                        VKAnalytics.TrackFirst("first_spin_pay");
                    }
                }
                break;
            }
            case "spinHistory":
            {
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Reuses an open history popup if one exists; otherwise it opens a new one.
                    DEventLuckySpinLogList results = JsonMapper.ToObject<DEventLuckySpinLogList>(data);
                    LLuckySpinPopup layer = VKLayerController.Instance.GetLayer<LLuckySpinPopup>();
                    if (layer != null)
                    {
                        layer.LoadData(results);
                    }
                    else
                    {
                        LLuckySpinPopup popup = (LLuckySpinPopup)VKLayerController.Instance.ShowLayer("LLuckySpinPopup");
                        popup.Init(results);
                    }
                }
                break;
            }
        }
    }

    #endregion

    #region FUNCTIONS

    /// <summary>
    /// Must run before any spin button is pressed, because every handler reads dLuckySpin. It also
    /// re-enables the spin buttons and wipes earlier win marks.
    /// </summary>
    public void Init(DEventLuckySpin dLuckySpin)
    {
        this.dLuckySpin = dLuckySpin;
        isAdsViewed = false;
        DatabaseManager._userCache.SetEventShowPopupedByType("99", DatabaseManager._items.timeServer);
        txtGold.SetNumber(DatabaseManager._user.gold_money);
        btSpin1.interactable = true;
        btSpin10.interactable = true;
        ClearUI();

        LoadButton();
        LoadReward();
        LoadNoti();
    }

    /// <summary>
    /// With two or more free spins, x10 becomes "xN" for all N free spins and both prices read
    /// FREE. With exactly one, only x1 is free, and with none both buttons show gold prices. Ad
    /// badges appear only while a video ad is ready and none has been rewarded since Init.
    /// </summary>
    private void LoadButton()
    {
        bool isHaveAds = !isAdsViewed && VKAdsManager.Instance.IsHaveVideoAds();
        string spinText = VKLanguage.GetI2LanguageTranslation("SPIN");
        string freeText = VKLanguage.GetI2LanguageTranslation("FREE");
        txtBtSpin1.text = spinText + VKCommon.FillColorString(" x1", "#ffffff00");
        txtSpinNumber1.text = "x1";
        if (dLuckySpin.spin_free > 1)
        {
            txtBtSpin10.text = spinText + VKCommon.FillColorString(" x" + dLuckySpin.spin_free, "#ffffff00");
            txtSpinNumber10.text = "x" + dLuckySpin.spin_free;
            txtPrice1.text = freeText;
            txtPrice10.text = freeText;
            goAds.ForEach(a => { a.SetActive(isHaveAds); });
        }
        else
        {
            goAds.ForEach(a => { a.SetActive(false); });
            txtBtSpin10.text = spinText + VKCommon.FillColorString(" x10", "#ffffff00");
            txtSpinNumber10.text = "x10";
            txtPrice10.text = VKCommon.ConvertStringMoney(dLuckySpin.price_spin * 10, ".");
            if (dLuckySpin.spin_free > 0)
            {
                txtPrice1.text = freeText;
                if (isHaveAds)
                {
                    goAds[0].SetActive(true);
                }
            }
            else
            {
                txtPrice1.text = VKCommon.ConvertStringMoney(dLuckySpin.price_spin, ".");
            }
        }
    }

    private void LoadReward()
    {
        for (int i = 0; i < uiRewards.Count; i++)
        {
            // Entries containing "http" are icon URLs; the rest are parsed as reward strings, and
            // a failed parse leaves the slot as it was. The item list needs at least as many
            // entries as uiRewards.
            if (dLuckySpin.item[i].item.Contains("http"))
            {
                uiRewards[i].LoadIconFromURL(dLuckySpin.item[i].item);
            }
            else
            {
                DRewardItem dReward = ThisGameManager.GetRewardFromString(dLuckySpin.item[i].item);
                if (dReward != null)
                {
                    uiRewards[i].LoadItem(dReward);
                }
            }
        }
    }

    private void ClearUI()
    {
        txtNumbers.ForEach(a => { a.text = ""; });
        uiRewards.ForEach(a => { a.SetReceived(false); a.SetToDay(false); });
    }

    public void SpinFreeOne()
    {
        // One free spin is used up.
        cacheFree = dLuckySpin.spin_free - 1;
        cachePrice = 0;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendSpinDoRequest(1, 1);
    }

    public void SpinFreeAll()
    {
        // All free spins go out in one request, so none remain.
        cacheFree = 0;
        cachePrice = 0;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendSpinDoRequest(1, dLuckySpin.spin_free);
    }

    private void StartSpin(List<DEventLuckySpinResult> results)
    {
        StartCoroutine(IESpin(results));
    }

    private IEnumerator IESpin(List<DEventLuckySpinResult> results)
    {
        btSpin1.interactable = false;
        btSpin10.interactable = false;
        isRunning = true;
        txtNumbers.ForEach(a => { a.text = ""; });
        uiRewards.ForEach(a => { a.SetReceived(false); a.SetToDay(false); });
        uiRewards[lastIndex].SetToDay(true);
        int[] counts = new int[12];
        // A single result spins about five laps before stopping, while each result in a batch
        // spins about three laps.
        int round = results.Count <= 1 ? 5 : 3;
        float timeNext = 0.2f;
        int toTime = 10;
        List<UILRewardItem> uiRewardReceiveds = new List<UILRewardItem>();
        for (int i = 0; i < results.Count; i++)
        {
            toTime = round * 12;
            // r is the forward distance from the highlighted slot to slot resultIndex - 1, wrapped
            // into 0..11. For r of 6 or more, the run drops 12 - r steps so it stays within six
            // steps of round laps. Example with lastIndex 3, resultIndex 8 and one result: r is 4,
            // toTime is 64, and the run ends on (3+64)%12 = 7. With lastIndex 0 and resultIndex
            // 10: r is 9, toTime is 57, and it ends on slot 9.
            int r = results[i].resultIndex - lastIndex - 1;
            if (r < 0)
            {
                r = 12 + r;
            }
            if (r >= 6)
            {
                toTime -= 12 - r;
            }
            else
            {
                toTime += r;
            }
            bool isLast = i == results.Count - 1;
            timeNext = 0.05f;
            UILRewardItem uiReward = uiRewards[lastIndex];

            for (int j = toTime; j > 0; j--)
            {
                // Slows the last nine steps. Starting from 0.05 s, the final result's delay grows
                // by 1.25 each step to about 0.37 s; other results grow by 1.05 to about 0.08 s.
                if (j < 10)
                {
                    timeNext *= isLast ? 1.25f : 1.05f;
                }
                yield return new WaitForSeconds(timeNext);
                VKAudioController.Instance.PlaySound("spinnext");
                uiReward.SetToDay(false);
                lastIndex += 1;
                if (lastIndex > 11)
                {
                    lastIndex = 0;
                }
                uiReward = uiRewards[lastIndex];
                uiReward.SetToDay(true);
            }

            yield return new WaitForSeconds(0.01f);
            counts[lastIndex]++;
            uiReward.SetReceived(true);
            // Each slot is listed once; repeat wins show their count in the slot's label instead.
            if (!uiRewardReceiveds.Contains(uiReward))
            {
                uiRewardReceiveds.Add(uiReward);
            }
            else
            {
                txtNumbers[lastIndex].text = counts[lastIndex].ToString();
            }
            yield return new WaitForSeconds(isLast ? 0f : 0.5f);
        }

        int golds = 0;

        // A gold slot adds its money times its hit count; for example, 100 gold hit twice adds
        // 200.
        foreach (var item in uiRewardReceiveds)
        {
            if (item.money > 0)
            {
                golds += item.money * counts[item.index];
            }
        }

        // Gold is handled separately, so gold slots leave the list before item handling.
        uiRewardReceiveds.RemoveAll(a => { return a.money > 0; });

        // Slot 0 gets its own JACKPOT layer. Without a parsed reward, its raw item string becomes
        // the image id and a real-item notice follows. The coroutine waits until the layer is
        // destroyed, then drops the slot so it isn't granted again below.
        if (uiRewardReceiveds.Contains(uiRewards[0]))
        {
            yield return new WaitForSeconds(0.5f);
            DRewardItem dReward = uiRewards[0].dReward != null ? uiRewards[0].dReward : new DRewardItem() { img_id = dLuckySpin.item[0].item };
            
            LJackpot lJackpot = (LJackpot)VKLayerController.Instance.ShowLayer("LJackpot");
            lJackpot.Init(dReward, true, VKLanguage.GetI2LanguageTranslation("JACKPOT").ToUpper());
            if (uiRewards[0].dReward == null)
            {
                yield return new WaitForSeconds(0.5f);
                LPopup.OpenPopup("CONGRATULATIONS", "50_PopupContents/LK_GET_REALITEM_DESC");
            }
            yield return new WaitUntil(() => { return lJackpot == null; });
            uiRewardReceiveds.Remove(uiRewards[0]);
        }

        // Slot 6 gets the same treatment under the BIGWIN title.
        if (uiRewardReceiveds.Contains(uiRewards[6]))
        {
            yield return new WaitForSeconds(0.5f);
            DRewardItem dReward = uiRewards[6].dReward != null ? uiRewards[6].dReward : new DRewardItem() { img_id = dLuckySpin.item[6].item };

            LJackpot lJackpot = (LJackpot)VKLayerController.Instance.ShowLayer("LJackpot");
            lJackpot.Init(dReward, true, VKLanguage.GetI2LanguageTranslation("BIGWIN").ToUpper());
            if (uiRewards[6].dReward == null)
            {
                yield return new WaitForSeconds(0.5f);
                LPopup.OpenPopup("CONGRATULATIONS", "50_PopupContents/LK_GET_REALITEM_DESC");
            }
            yield return new WaitUntil(() => { return lJackpot == null; });
            uiRewardReceiveds.Remove(uiRewards[6]);
        }

        // Builds a comma list: the gold total first, then each remaining slot's item string once
        // per hit. For example, 200 gold plus one slot A hit twice gives "200,A,A".
        string strRewards = "";
        if (golds > 0)
        {
            strRewards = golds.ToString();
        }
        if (uiRewardReceiveds.Count > 0)
        {
            if (!string.IsNullOrEmpty(strRewards))
            {
                strRewards += ",";
            }
            bool isFirst = true;
            foreach (var item in uiRewardReceiveds)
            {
                for (int i = 0; i < counts[item.index]; i++)
                {
                    if (isFirst)
                    {
                        isFirst = false;
                    }
                    else
                    {
                        strRewards += ",";
                    }
                    strRewards += dLuckySpin.item[item.index].item;
                }
            }
        }
        
        if (!string.IsNullOrEmpty(strRewards))
        {
            yield return new WaitForSeconds(.5f);
            // Items are added locally and shown in one LReward layer, and the coroutine waits
            // until that layer is closed.
            var userItemList = DatabaseManager.Instance.AddUserItemFromReward(strRewards);
            LReward layer = (LReward)VKLayerController.Instance.ShowLayer("LReward");
            layer.Init(userItemList);
            yield return new WaitUntil(() => { return layer == null; });
        }

        // Gold reaches the local balance only after every reward layer has closed.
        if (golds > 0)
        {
            DatabaseManager.Instance.UpdateUserGold(DatabaseManager._user.gold_money + golds);
        }
        btSpin1.interactable = true;
        btSpin10.interactable = true;
        isRunning = false;
    }

    /// <summary>
    /// Joins one formatted line per big_win entry into the ticker. Each line after the first is
    /// preceded by spaces equal to the previous line's length plus 20; for example, a 40-character
    /// line is followed by 60 spaces. A null big_win gives an empty ticker.
    /// </summary>
    public void LoadNoti()
    {
        string toTime = "";
        string notiFormat = VKLanguage.GetI2LanguageTranslation("50_PopupContents/LS_WIN_NOTI");
        string text = "";
        int l = 0;
        if (dLuckySpin.big_win != null)
        {
            for (int i = 0; i < dLuckySpin.big_win.Count; i++)
            {
                if (i != 0)
                {
                    toTime += new string(' ', l + 20);
                }
                var item = dLuckySpin.big_win[i];
                text = string.Format(notiFormat,
                    VKCommon.FillColorString("[" + item.display_name + "]", VKCommon.HEX_GREEN),
                    VKCommon.FillColorString("[" + item.GetItemName() + "]", VKCommon.HEX_RED)
                );
                l = text.Length;
                toTime += text;
            }
        }
        vKTextRun.Init(toTime);
    }
    
    public void ShowNativeAds()
    {
        if (VKAdsManager.Instance.IsHaveNativeAds())
        {
            VKAdsManager.Instance.ShowAdNative(adNativeUI);
        }
        else
        {
            StartWaitShowAds();
        }
    }

    /// <summary>
    /// Acts only while the ad view is visible, so repeated calls do nothing more.
    /// </summary>
    public void HideNativeAds()
    {
        if (adNativeUI.gameObject.activeSelf)
        {
            adNativeUI.HideAds();
            adNativeUI.gameObject.SetActive(false);
        }
    }

    private void StartWaitShowAds()
    {
        // Only one waiting coroutine exists at a time.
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
    /// If no native ad view is visible after the frame ends, it checks once a second for a ready
    /// ad. It gives up after about 31 seconds, as max counts down from 30 to -1.
    /// </summary>
    private IEnumerator WaitToLoadNativeAds()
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
                yield return new WaitForSeconds(1f);
            }
        }
        // Cleared so that a later StopWaitShowAds does not try to stop a finished coroutine.
        ieWaitLoadNativeAds = null;
    }

    
    #endregion

}
