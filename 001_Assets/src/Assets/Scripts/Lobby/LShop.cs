/*
 * Runs a shop screen with three tab panels: gold packages, boards, and one shared panel for the
 * other item types. A slide control switches between the tabs. The layer also handles the
 * web-service replies for the shop list, purchases, free gold and the Gao balance. While the layer
 * is shown it listens for replies, and it asks for the shop list only when more than 600 seconds
 * have passed since lastTimeGetShop. Every tab switch goes through ClearUI, which closes whichever
 * tab is active, before the chosen tab's Init runs. Static helpers build confirmation popups and a
 * balance check that other code can call without an instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LShop : VKLayer
{
    #region Variables

    [Space(20)]
    [Header("===========================================================")]
    public TabLShopGoldPackage tabGold;
    public TabLShopBoard tabBoard;
    public TabLShopOther tabOther;
    [Space(20)]
    public VKButtonSlide tabSlide;
    [Space(20)]
    public GameObject goGoldPackNotify;
    /// <summary>
    /// The tab index OnTabChange last handled. Init sets it without playing a sound, and repeated
    /// change events for the same index are ignored.
    /// </summary>
    [HideInInspector]
    public int lastIndex;

    /// <summary>
    /// Static, so all instances share it. Its MinValue default makes the elapsed-time test in
    /// ShowLayer pass on the first show.
    /// </summary>
    public static DateTime lastTimeGetShop = DateTime.MinValue;

    #endregion

    #region Base functions

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        MenuBarController.Instance.ShowMenu(this, true);

        // Paired with RemoveListener in HideLayer, so replies are handled only while the layer is
        // shown.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);

        // With MinValue the difference is far over 600 seconds, so the list is requested with -1.
        // The loading overlay stays up until the shopList reply hides it.
        if ((DateTime.Now - lastTimeGetShop).TotalSeconds > 600)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendShopGetRequest(-1);
        }
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
        MenuBarController.Instance.ShowMenu(this, true);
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

        // Closes the open tab before the listener is dropped, so a later ShowLayer starts with no
        // panel active.
        ClearUI();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    #endregion

    #region Actions

    #region Buttons

    public void BtBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        this.Close();
    }

    #endregion

    #region Normal

    /// <summary>
    /// Indexes 2, 3 and 4 all open tabOther, which gets its product type from CurrentProductType.
    /// So moving from 2 to 3 still rebuilds the panel.
    /// </summary>
    public void OnTabChange()
    {
        if (lastIndex != tabSlide.currentIndex)
        {
            VKAudioController.Instance.PlaySound("tabclick_1");
            this.lastIndex = tabSlide.currentIndex;
            switch (tabSlide.currentIndex)
            {
                case 0: this.OpenTabGold(); break;
                case 1: this.OpenTabBoard(); break;
                case 2: this.OpenTabOther(); break;
                case 3: this.OpenTabOther(); break;
                case 4: this.OpenTabOther(); break;
            }
        }
    }

    /// <summary>
    /// Dispatches on the reply code. Most branches hide the loading overlay before checking status,
    /// so it also clears on failure. The freeGoldCheck branch does not hide it.
    /// </summary>
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "shopList":
                VKLayerController.Instance.HideLoading();
                // The tabs are cleared even on failure, so a failed list fetch leaves no tab open.
                // On success, LoadData reopens the tab at the current slide index.
                this.ClearUI();
                if (status == VKWebServiceStatus.OK)
                {
                    this.LoadData();
                }
                break;
            case "shopBuy":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKAudioController.Instance.PlaySound("done");

                    // The money field is parsed as long here but as int in the gold branches
                    // below.
                    DPaymentDone dPaymentDone = JsonMapper.ToObject<DPaymentDone>(data);
                    DatabaseManager.Instance.UpdateUserGold(long.Parse(dPaymentDone.money));

                    // tabOther is checked before tabBoard. Because of ClearUI, normally at most
                    // one of them is active.
                    if (this.tabOther.gameObject.activeSelf)
                    {
                        this.tabOther.BuySuccess();
                    }
                    else if (this.tabBoard.gameObject.activeSelf)
                    {
                        this.tabBoard.BuySuccess();
                    }
                    LPopup.OpenPopup("SUCCESS", "50_PopupContents/BI_SUCCESS", "INVENTORY", "CLOSE", (isOk) =>
                    {
                        if (isOk)
                        {
                            // Maps the shop tab to a bag tab in LUserInfo. Board (1) gives 0,
                            // avatar (2) gives 1, and gold (0) gives -1, which is clamped to 0.
                            int index = tabSlide.currentIndex - 1;
                            if (index < 0) index = 0;
                            LUserInfo lUserInfo = (LUserInfo)VKLayerController.Instance.ShowLayer("LUserInfo");
                            lUserInfo.FirstOpenTabBag(index);
                        }
                    });
                }
                break;
            case "buyGoldByGao":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Refreshes the Gao balance. The reply arrives as getGaoCallania and is passed
                    // to tabGold.
                    GameWebService.SendGetGaoCallaniaRequest();
                    DPaymentDone dPaymentDone = JsonMapper.ToObject<DPaymentDone>(data);
                    int goldBuyed = int.Parse(dPaymentDone.money);
                    DatabaseManager.Instance.UpdateUserGold(goldBuyed);

                    // The reward display is built from the bought amount and the selected item's
                    // img_id. Its value is then replaced by money_add. If no reward item is
                    // returned, a plain success popup is shown instead.
                    DRewardItem dRewardItem = ThisGameManager.GetRewardGold(goldBuyed, tabGold.uiItemSelected.dItem.img_id);
                    if (dRewardItem != null)
                    {
                        dRewardItem.value = dPaymentDone.money_add;
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(new List<DRewardItem>() { dRewardItem });
                    }
                    else
                    {
                        LPopup.OpenPopup("SUCCESS", "50_PopupContents/BG_SUCCESS", true);
                    }

                    // Records the first-purchase event and the payment. After that, interstitial
                    // ads are set to be ignored.
                    VKAnalytics.TrackFirst("first_buy_goldgtv");
                    if (this.tabGold.uiItemSelected != null)
                    {
                        VKAnalytics.TrackPayment(ThisGameManager.GetIAPATransactionBuShopData(this.tabGold.uiItemSelected.dItem));
                    }
                    SfsChessManager.Instance.SFSSendReloadUserInfo();
                    VKAdsManager.Instance.SetIgnoreIntersAds(true);
                }
                break;
            case "freeGold":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DPaymentDone dPaymentDone = JsonMapper.ToObject<DPaymentDone>(data);
                    int goldFreed = int.Parse(dPaymentDone.money);
                    DatabaseManager.Instance.UpdateUserGold(goldFreed);
                    // Asks again for the free-gold state. The freeGoldCheck reply refreshes the
                    // tab and the notify badge.
                    GameWebService.SendGetFreeGoldCheckRequest();

                    // The reward shown comes from the stored free_gold amount, not from the money
                    // in this reply, though its value is then set to money_add.
                    DRewardItem dRewardItem = ThisGameManager.GetRewardGold(int.Parse(DatabaseManager._freeGold.free_gold), "");
                    if (dRewardItem != null)
                    {
                        dRewardItem.value = dPaymentDone.money_add;
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(new List<DRewardItem>() { dRewardItem }, "FREE_GOLD");
                    }
                    else
                    {
                        LPopup.OpenPopup("SUCCESS", "50_PopupContents/FG_RECEIVED", true);
                    }
                    SfsChessManager.Instance.SFSSendReloadUserInfo();
                }
                break;
            case "freeGoldCheck":
                if (status == VKWebServiceStatus.OK)
                {
                    // The gold tab reloads only if it is visible, but the notify badge is always
                    // refreshed.
                    if (this.tabGold.gameObject.activeSelf)
                    {
                        this.tabGold.LoadFreeGold();
                    }
                    ReloadGoldPackNotify();
                }
                break;
            case "getGaoCallania":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // If data does not parse as an int, the error is swallowed and the tab keeps
                    // its earlier Gao value.
                    try
                    {
                        tabGold.LoadGaoCALLANIA(int.Parse(data));
                    }
                    catch { }
                }
                break;
            case "buyCardByGao":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    GameWebService.SendGetGaoCallaniaRequest();
                    // One card of the selected img_id is added locally. The reward entry is built
                    // by hand rather than read from the reply.
                    DatabaseManager.Instance.AddUserItem(ProductType.CARD, this.tabGold.uiItemSelected.dItem.img_id, 1, null);

                    DRewardItem dRewardItem = new DRewardItem()
                    {
                        img_id = this.tabGold.uiItemSelected.dItem.img_id,
                        produc_name = "Card",
                        time_expire = "1",
                        productType = ProductType.CARD
                    };
                    LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                    lReward.Init(new List<DRewardItem>() { dRewardItem });

                    // Reloads the card display by the selected item's imgName.
                    this.tabGold.ReloadCard(this.tabGold.uiItemSelected.imgName);
                    SfsChessManager.Instance.SFSSendReloadUserInfo();
                    if (this.tabGold.uiItemSelected != null)
                    {
                        VKAnalytics.TrackPayment(ThisGameManager.GetIAPATransactionBuShopData(this.tabGold.uiItemSelected.dItem));
                    }
                    VKAdsManager.Instance.SetIgnoreIntersAds(true);
                }
                break;
        }
    }

    /// <summary>
    /// lastIndex is set to tabIndex before the slide is initialised, so a later OnTabChange for the
    /// same index does nothing.
    /// </summary>
    public void Init(int tabIndex = 0)
    {
        this.lastIndex = tabIndex;
        this.tabSlide.Init(tabIndex);
        this.LoadData();
        this.ReloadGoldPackNotify();
    }

    /// <summary>
    /// Opens the tab for the current slide index with no sound and no lastIndex check. Both
    /// shopList and Init rely on this.
    /// </summary>
    public void LoadData()
    {
        switch (tabSlide.currentIndex)
        {
            case 0: this.OpenTabGold(); break;
            case 1: this.OpenTabBoard(); break;
            case 2: this.OpenTabOther(); break;
            case 3: this.OpenTabOther(); break;
            case 4: this.OpenTabOther(); break;
        }
    }

    public void OpenTabGold()
    {
        // Skips re-initialising when the gold tab is already open.
        if (!this.tabGold.gameObject.activeSelf)
        {
            this.ClearUI();
            this.tabGold.Init();
        }
    }

    public void OpenTabBoard()
    {
        if (!this.tabBoard.gameObject.activeSelf)
        {
            this.ClearUI();
            this.tabBoard.Init();
        }
    }

    /// <summary>
    /// Always clears and re-inits, because one panel serves three product types.
    /// </summary>
    public void OpenTabOther()
    {
        this.ClearUI();
        this.tabOther.Init(this.CurrentProductType());
    }

    public void ReloadGoldPackNotify()
    {
        // Mirrors the menu bar's shop notify object, so the badge is only as current as that
        // object.
        this.goGoldPackNotify.SetActive(MenuBarController.Instance.goShopNotify.activeSelf);
    }

    public void ClearUI()
    {
        if (this.tabGold.gameObject.activeSelf)
        {
            this.tabGold.Close();
        }
        if (this.tabBoard.gameObject.activeSelf)
        {
            this.tabBoard.Close();
        }
        if (this.tabOther.gameObject.activeSelf)
        {
            this.tabOther.Close();
        }
    }

    /// <summary>
    /// Index 0, and any index outside 1 to 4, falls through to AVATAR.
    /// </summary>
    public ProductType CurrentProductType()
    {
        switch (this.tabSlide.currentIndex)
        {
            case 1:
                return ProductType.BOARD;
            case 2:
                return ProductType.AVATAR;
            case 3:
                return ProductType.BORDER;
            case 4:
                return ProductType.STICKER;
        }
        return ProductType.AVATAR;
    }

    /// <summary>
    /// Returns true only for a SigninType.GAMETV sign-in with gao at least price. For example,
    /// price 100 and gao 80 shows a purchase popup and returns false. Any other sign-in type shows
    /// a login-required popup and returns false.
    /// </summary>
    public static bool CheckGaoEnough(int price, int gao)
    {
        if (DatabaseManager._signinType == SigninType.GAMETV)
        {
            if (gao < price)
            {
                LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/BG_NOT_ENOUGHT_GAO", VKLanguage.GetI2LanguageTranslation("PURCHASE") + " GẠO", "SKIP", (isOK) =>
                {
                    if (isOK)
                    {
                        ThisGameManager.OpenLinkPurchase();
                    }
                });
                return false;
            }
            else
            {
                return true;
            }
        }
        else
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/BG_MUST_LOGIN_CALLANIA", true);
            return false;
        }
    }

    public static void OpenPopupConfirm(DShopItem data, float money, int day = -99, Action<bool> callback = null)
    {
        string strC = VKLanguage.GetI2LanguageTranslation("50_PopupContents/BI_CONFIRM");
        // A day of zero or less, including the default -99, shows as permanent. A day of 7 shows
        // as "7" plus the translated DAYS word.
        string strTime = day <= 0 ? VKLanguage.GetI2LanguageTranslation("PERMANENT") : day + " " + VKLanguage.GetI2LanguageTranslation("DAYS");
        // The translated text is filled with three values in order: product name, duration and
        // price, each coloured.
        strC = string.Format(strC, VKCommon.FillColorString("[" + data.produc_name + "]", VKCommon.HEX_BLUE), VKCommon.FillColorString("[" + strTime + "]", VKCommon.HEX_GREEN), VKCommon.FillColorString(VKCommon.ConvertStringMoney(money), VKCommon.HEX_ORANGE));
        LPopup.OpenPopup("CONFIRM", strC, "OK", "NO", (isOk) =>
        {
            // The callback gets the user's choice before any purchase starts. It is called on both
            // OK and NO.
            if (callback != null)
            {
                callback(isOk);
            }
            if (isOk)
            {
                // Records the purchase locally, then shows the loading overlay and sends the buy
                // request. The reply comes back as shopBuy in OnWebServiceResponse.
                ThisGameManager.Instance.ShopBuyItem(data, day);

                VKLayerController.Instance.ShowLoading();
                GameWebService.SendShopBuyRequest(data.shopid, money);
            }
        });
    }

    /// <summary>
    /// Only shows a price and reward confirmation and forwards the choice. It sends no request, so
    /// the caller must act on the callback.
    /// </summary>
    public static void OpenPopupBuyItemConfirm(string title, string price, string reward, Action<bool> callback = null)
    {
        string strC = VKLanguage.GetI2LanguageTranslation("50_PopupContents/BG_CONFIRM");
        strC = string.Format(strC, VKCommon.FillColorString("[" + price + "]", VKCommon.HEX_BLUE), VKCommon.FillColorString(" [" + reward + "]", VKCommon.HEX_GREEN));
        LPopup.OpenPopup(title, strC, "OK", "NO", (isOK) =>
        {
            if (callback != null)
            {
                callback(isOK);
            }
        });
    }

    #endregion

    #endregion
}
