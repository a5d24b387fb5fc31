/*
 * Popup for one VIP package taken from a shop tab item. Init loads the package's rewards and
 * perks, then shows one of three controls: buy, receive, or the received mark. The choice depends
 * on whether a matching bag item is still unexpired and whether its reward was already taken.
 * Button handlers send web requests, and OnWebServiceResponse handles the receive and buy replies;
 * it is registered only between ShowLayer and HideLayer. Both successful paths mark the package
 * received in the user cache and call RealoadShop. Init must run before any handler, since they
 * all read uiPack.
 */
using Sfs2X.Entities;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LVipPopup : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goItemPrefab;
    public GameObject goItemContent;

    [Space(20)]
    public TMPro.TMP_Text txtTitle;

    [Space(20)]
    public UnityEngine.UI.Text txtGoldWin;
    public UnityEngine.UI.Text txtStickerVip;
    public UnityEngine.UI.Text txtGoldVip;
    public UnityEngine.UI.Text txtVQMM;

    [Space(20)]
    public GameObject goSticker;
    public GameObject goChatVip;
    public GameObject goAvatarCustom;
    public GameObject goCreateLesson;
    public GameObject goGoldWin;
    public GameObject goVQMM;

    [Space(20)]
    public GameObject goTickAllowShare;

    [Space(20)]
    public UnityEngine.UI.Text txtBuyCALLANIA;

    [Space(20)]
    public UnityEngine.Purchasing.IAPButton btVip7;
    public UnityEngine.Purchasing.IAPButton btVip30;
    public UnityEngine.Purchasing.IAPButton btVip60;

    [Space(20)]
    public GameObject goBuyCALLANIA;
    public GameObject goReceive;
    public GameObject goReceived;

    /// <summary>
    /// Pool of reward rows under goItemContent, reused across Init calls; rows are only added here.
    /// </summary>
    private List<UILRewardItem> uiItems;
    private UITabGoldPackageItem uiPack;
    /// <summary>
    /// Balance passed to Init and compared with the package price before a gao purchase.
    /// </summary>
    private int curGao;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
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
        ClearUI();
    }

    //===================================================================================================

    public void BtBuyCALLANIAClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The price is cast to int for the check; when the check fails nothing further runs here.
        if (LShop.CheckGaoEnough((int)this.uiPack.price, this.curGao))
        {
            // The confirm popup shows the tab item's countdown text and name. The request is sent
            // only after the user confirms, and its result comes back as the buyVipByGao response.
            LShop.OpenPopupBuyItemConfirm("BUY_VIP", uiPack.timeCountdown.txtCountDown.text, uiPack.txtName.text, (bool isOk) =>
            {
                if (isOk)
                {
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendBuyVipByGaoRequest(uiPack.dItem.shopid);
                }
            });
        }
    }

    public void BtReceiveClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        // The result comes back as the vipCardReceive response, which hides the loading indicator
        // again.
        GameWebService.SendVipCardReceiveRequest(uiPack.dItem.shopid);
    }

    public void BtTickAllowShareClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Flips the cached share flag and makes the tick match the new value.
        DatabaseManager._userCache.allowShareBoard = !DatabaseManager._userCache.allowShareBoard;
        goTickAllowShare.SetActive(DatabaseManager._userCache.allowShareBoard);
    }

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        // The status arrives as an int and is cast to the enum to compare with OK.
        VKWebServiceStatus stt = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "vipCardReceive":
                VKLayerController.Instance.HideLoading();
                if (stt == VKWebServiceStatus.OK)
                {
                    var dResponse = LitJson.JsonMapper.ToObject<DPaymentDone>(data);
                    // long.Parse throws if money is not a whole number, so a malformed reply stops
                    // here before any items are added.
                    DatabaseManager.Instance.UpdateUserGold(long.Parse(dResponse.money), false);
                    // money_add is joined onto list_item so both go through AddUserItemFromReward.
                    // For example, list_item "a" and money_add "b" give "a,b"; an empty list_item
                    // gives just "b".
                    if (string.IsNullOrEmpty(dResponse.list_item))
                    {
                        dResponse.list_item = dResponse.money_add;
                    }
                    else
                    {
                        dResponse.list_item = dResponse.list_item + "," + dResponse.money_add;
                    }
                    var listRes = DatabaseManager.Instance.AddUserItemFromReward(dResponse.list_item);
                    if (listRes != null && listRes.Count > 0)
                    {
                        ((LReward)VKLayerController.Instance.ShowLayer("LReward")).Init(listRes);
                    }
                    SfsChessManager.Instance.SFSSendReloadUserInfo();

                    ClearUI();
                    goReceived.SetActive(true);
                    DatabaseManager._userCache.SetVipReceived(uiPack.dItem.img_id);

                    RealoadShop();
                }
                else
                {
                    // A failed reply whose raw text contains this phrase is treated as already
                    // received. The UI switches to the received state as on success, but no items
                    // are added.
                    if (baseData.Contains("Bạn đã nhận"))
                    {
                        ClearUI();
                        goReceived.SetActive(true);
                        DatabaseManager._userCache.SetVipReceived(uiPack.dItem.img_id);

                        RealoadShop();
                    }
                }
                break;

            case "buyVipByGao":
                VKLayerController.Instance.HideLoading();
                if (stt == VKWebServiceStatus.OK)
                {
                    // On success the balance is requested again, the package is granted locally by
                    // OnBuyVIPDone, the payment is tracked, and interstitial ads are set to
                    // ignored.
                    GameWebService.SendGetGaoCallaniaRequest();
                    OnBuyVIPDone();

                    VKAnalytics.TrackPayment(ThisGameManager.GetIAPATransactionBuShopData(this.uiPack.dItem));
                    VKAdsManager.Instance.SetIgnoreIntersAds(true);
                }
                break;
        }
    }

    // =============================== PUBLIC METHOD ==========================================

    public void Init(UITabGoldPackageItem uiItem, int gao)
    {
        this.uiPack = uiItem;
        curGao = gao;

        // ClearUI hides all three state objects, so exactly one of buy, receive or received is
        // shown below.
        ClearUI();

        LoadVipPackage();

        var isActive = false;
        // The package counts as active only if a VIP bag item with this img_id exists and has
        // seconds left against server time. A missing item means not active.
        var bagItem = DatabaseManager.Instance.GetBagItem(ProductType.VIP, uiPack.dItem.img_id);
        if (bagItem != null)
        {
            isActive = bagItem.GetSecondsExpire(DatabaseManager._items.timeServer) > 0;
        }

        if (!isActive)
        {
            // Inactive packages show the buy button labelled with the tab item's countdown text.
            txtBuyCALLANIA.text = uiItem.timeCountdown.txtCountDown.text;
            goBuyCALLANIA.SetActive(true);
        }
        else
        {
            if (DatabaseManager._userCache.IsVipReceived(uiPack.dItem.img_id))
            {
                this.goReceived.SetActive(true);
            }
            else
            {
                this.goReceive.SetActive(true);
            }
        }
    }

    private void LoadVipPackage()
    {
        txtTitle.text = uiPack.txtName.text;
        if (uiItems == null)
        {
            uiItems = new List<UILRewardItem>();
        }
        // note and time_expire are joined into one reward string. Sticker entries are pulled out
        // so that all of them share a single row.
        var listReward = ThisGameManager.GetRewardsFromString(uiPack.dItem.note + "," + uiPack.dItem.time_expire);
        var listStickers = listReward.Where(a => a.productType == ProductType.STICKER).ToList();
        listReward.RemoveAll(a => a.productType == ProductType.STICKER);

        UILRewardItem goldReward = null;
        // Rows are reused from the pool by index, and new ones are created only when the list is
        // longer than the pool.
        for (int i = 0; i < listReward.Count; i++)
        {
            UILRewardItem uiItem = null;
            if (i < uiItems.Count)
            {
                uiItem = uiItems[i];
            }
            else
            {
                uiItem = VKCommon.CreateGameObject<UILRewardItem>(goItemPrefab, goItemContent);
                uiItems.Add(uiItem);
            }
            uiItem.LoadItem(listReward[i]);

            if (goldReward == null && listReward[i].productType == ProductType.GOLD)
            {
                goldReward = uiItem;
            }
        }

        // The sticker row sits right after the regular rewards and shows the sticker count before
        // the translated name. For example, three stickers give "3 " followed by that name.
        if (listStickers != null && listStickers.Count > 0)
        {
            listStickers[0].produc_name = VKLanguage.GetI2LanguageTranslation("STICKER");
            int idx = listReward.Count;
            UILRewardItem uiSticker = null;
            if (idx < uiItems.Count)
            {
                uiSticker = uiItems[idx];
            }
            else
            {
                uiSticker = VKCommon.CreateGameObject<UILRewardItem>(goItemPrefab, goItemContent);
                uiItems.Add(uiSticker);
            }
            uiSticker.LoadItem(listStickers[0]);
            uiSticker.txtValue.text = listStickers.Count.ToString() + " " + listStickers[0].produc_name;

            goSticker.SetActive(true);
            txtStickerVip.text = uiSticker.txtValue.text;
        }
        else
        {
            goSticker.SetActive(false);
        }
        if (goldReward != null)
        {
            // The first gold row found is moved to the last sibling, so it appears at the end of
            // the content.
            goldReward.transform.SetAsLastSibling();
        }
        var goldVIP = 0d;
        // time_expire is also read as the VIP gold amount; if it does not parse, goldVIP stays 0.
        double.TryParse((uiPack.dItem.time_expire), out goldVIP);

        txtGoldVip.text = VKCommon.ConvertStringMoney(goldVIP, ".");
        goGoldWin.SetActive(true);
        goVQMM.SetActive(true);

        // The tier is chosen by substring, checked in order. An img_id containing vip7 gets +2 and
        // 85%, one containing vip30 gets +5 and 90%, and any other gets +10 and 90%.
        if (uiPack.dItem.img_id.Contains("vip7"))
        {
            txtVQMM.text = "+2";
            txtGoldWin.text = "85% " + VKLanguage.GetI2LanguageTranslation("GOLD");
        }
        else if (uiPack.dItem.img_id.Contains("vip30"))
        {
            txtVQMM.text = "+5";
            txtGoldWin.text = "90% " + VKLanguage.GetI2LanguageTranslation("GOLD");
        }
        else
        {
            txtVQMM.text = "+10";
            txtGoldWin.text = "90% " + VKLanguage.GetI2LanguageTranslation("GOLD");
        }
        // The lesson perk is hidden only for the vip7 tier.
        goCreateLesson.SetActive(!uiPack.dItem.img_id.Contains("vip7"));

        goTickAllowShare.SetActive(DatabaseManager._userCache.allowShareBoard);
    }

    /// <summary>
    /// Hides the three IAP buttons and the buy, receive and received objects; reward rows and perk
    /// texts are left unchanged.
    /// </summary>
    private void ClearUI()
    {
        btVip7.gameObject.SetActive(false);
        btVip30.gameObject.SetActive(false);
        btVip60.gameObject.SetActive(false);

        goBuyCALLANIA.SetActive(false);
        goReceive.SetActive(false);
        goReceived.SetActive(false);
    }

    public void OnBuyVIPDone()
    {
        // The reward string is shopid, a dash, and img_id with the fixed prefix removed, followed
        // by note and time_expire, all comma separated. For example, shopid "5" with img_id equal
        // to the prefix plus "30" gives "5-30,<note>,<time_expire>".
        string strReward = uiPack.dItem.shopid + "-" + uiPack.dItem.img_id.Replace("callania.tuongky.vip", "") + "," + uiPack.dItem.note + "," + uiPack.dItem.time_expire;
        var listRes = DatabaseManager.Instance.AddUserItemFromReward(strReward);
        // The reward popup is opened only when at least one item was added.
        if (listRes != null && listRes.Count > 0)
        {
            ((LReward)VKLayerController.Instance.ShowLayer("LReward")).Init(listRes, "VIP_PACKAGE");
        }

        ClearUI();
        this.goReceived.SetActive(true);

        VKAnalytics.TrackFirst("first_buy_" + uiPack.imgName);
        VKAnalytics.TrackNoParam("vip_active_" + uiPack.imgName, "common");

        DatabaseManager._userCache.SetVipReceived(uiPack.dItem.img_id);

        DatabaseManager.Instance.SetLastVipCheck();

        RealoadShop();
    }

    /// <summary>
    /// Requests the free gold check again. Only when the shop layer exists and its gold tab is
    /// visible does it also reload that tab's VIP list in place.
    /// </summary>
    private void RealoadShop()
    {
        GameWebService.SendGetFreeGoldCheckRequest();
        var layerShop = VKLayerController.Instance.GetLayer<LShop>();
        if (layerShop != null && layerShop.tabGold.gameObject.activeSelf)
        {
            layerShop.tabGold.LoadVIP();
        }
    }
}
