/*
 * Sells puzzle packages either for gold or for the gao balance, acting as the board that owns a
 * set of UIPuzzlePackageItem rows. StartLayer loads each row once, while every ShowLayer
 * subscribes to web service responses, shows loading and asks the server for the current gao
 * balance, and HideLayer unsubscribes. A row click comes back through PackItemSelect, which
 * remembers the row in uiSelected, asks for confirmation and sends either a gold or a gao purchase
 * request. OnWebServiceResponse then applies the result and uses uiSelected to know which reward
 * note to add, so the selected row must stay set until the response arrives.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.WebService;

// POPUP BOARD
public class LPuzzlePackage : VKLayer
{
    [Header("===========================================================")]
    [Space(20)] public List<UIPuzzlePackageItem> uiPacks;

    [Space(20)] public GameObject goGaoCallania;
    public GameObject goRefreshGaoCallania;
    public Text txtGaoCallania;
    public Text txtGold;

    /// <summary>
    /// Row chosen in the last PackItemSelect call; its shopid goes out with the purchase request
    /// and its dItem.note is read by the purchase responses to grant rewards.
    /// </summary>
    private UIPuzzlePackageItem uiSelected;

    /// <summary>
    /// Last gao balance parsed from a getGaoCallania response, kept at 0 until the first one
    /// arrives; PackItemSelect checks prices against it.
    /// </summary>
    private int gao = 0;

    public override void StartLayer()
    {
        base.StartLayer();

        // Init.
        Init();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        // The listener is added on every show and removed in HideLayer, so responses are handled
        // only while the board is shown.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKLayerController.Instance.ShowLoading();

        // The reply is handled by the getGaoCallania case, which also hides the loading overlay
        // shown just above.
        GameWebService.SendGetGaoCallaniaRequest();

        goGaoCallania.SetActive(true);
        goRefreshGaoCallania.SetActive(true);

        LoadGold();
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

        // Clear.
        uiPacks.ForEach(a => a.ClearUI());

        // Pairs with the AddListener in ShowLayer; without it a hidden board would still react to
        // purchase responses.
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    #region BUTTON LISTENER
    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        Close();
    }

    public void BtNapGaoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        string a = VKLanguage.GetI2LanguageTranslation("PURCHASE");
        // The title is the translated purchase word followed by a fixed suffix, and the callback
        // opens the purchase link only when the player confirms.
        LPopup.OpenPopup(a + " gạo", "50_PopupContents/BG_WANT_MORE_GAO", a, "SKIP",
            (isOk) =>
            {
                if (isOk)
                {
                    ThisGameManager.OpenLinkPurchase();
                }
            }, false);
    }

    public void BtRefreshGaoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        VKLayerController.Instance.ShowLoading();
        // Same request as on show; its response updates txtGaoCallania and hides the loading
        // overlay.
        GameWebService.SendGetGaoCallaniaRequest();
    }
    #endregion

    #region WEBSERVICE RESPONSE
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;

        switch (code)
        {
            case "getGaoCallania":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    try
                    {
                        // A non-numeric body throws here and the empty catch swallows it, leaving
                        // both gao and the label at their previous values.
                        gao = int.Parse(data);
                        txtGaoCallania.text = VKCommon.ConvertStringMoney(gao, ".");
                    }
                    catch { }
                }
                break;

            case "shopBuyPack":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKAudioController.Instance.PlaySound("done");

                    // The reply's money string sets the stored gold, and the rewards come from the
                    // selected row's note, so uiSelected must still point at the row bought in
                    // PackItemSelect.
                    var dPaymentDone = LitJson.JsonMapper.ToObject<DPaymentDone>(data);

                    // Gold
                    DatabaseManager.Instance.UpdateUserGold(long.Parse(dPaymentDone.money));

                    // Item
                    var rewardItems = DatabaseManager.Instance.AddUserItemFromReward(uiSelected.dItem.note);

                    // Open reward.
                    if (rewardItems != null && rewardItems.Count > 0)
                    {
                        // The reward layer opens only when the note produced at least one item;
                        // gold is refreshed either way through ReloadPackageDone and LoadGold.
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(rewardItems, "2_Puzzle/PZ_PACKAGE");
                    }

                    // Update gold.
                    ThisGameManager.Instance.ReloadPackageDone();
                    LoadGold();
                }
                break;

            case "buyPackByGao":
                // Unlike the other cases, loading is not hidden on success: the getGaoCallania
                // request sent below hides it when its reply arrives, so the overlay also covers
                // the balance refresh.
                if (status == VKWebServiceStatus.OK)
                {
                    // Item
                    var rewardItems = DatabaseManager.Instance.AddUserItemFromReward(uiSelected.dItem.note);

                    // Open reward.
                    if (rewardItems != null && rewardItems.Count > 0)
                    {
                        LReward lReward = (LReward)VKLayerController.Instance.ShowLayer("LReward");
                        lReward.Init(rewardItems, "2_Puzzle/PZ_PACKAGE");
                    }

                    // Reload
                    GameWebService.SendGetGaoCallaniaRequest();
                    ThisGameManager.Instance.ReloadPackageDone();
                    // Only this gao purchase path sets the interstitial-ad flag; the gold path
                    // above leaves it alone.
                    VKAdsManager.Instance.SetIgnoreIntersAds(true);
                }
                else
                {
                    // On failure nothing else follows, so the overlay opened by the confirm
                    // callback is closed here.
                    VKLayerController.Instance.HideLoading();
                }
                break;
        }
    }
    #endregion

    #region ACTION
    public void Init()
    {
        // Each row fetches its own shop item and reports clicks back to this layer; this runs only
        // from StartLayer, so rows are not rebuilt on later shows.
        uiPacks.ForEach(a => a.LoadPackage(this));
    }

    public void LoadGold()
    {
        // Reads the cached user gold rather than any response, so callers must update
        // DatabaseManager first, as the shopBuyPack case does.
        txtGold.text = VKCommon.ConvertStringMoney(DatabaseManager._user.gold_money);
    }

    /// <summary>
    /// callback on item clicked.
    /// </summary>
    /// <param name="uiItem"></param>
    public void PackItemSelect(UIPuzzlePackageItem uiItem)
    {
        // Stored before either confirm popup opens, since the callbacks and the later responses
        // read uiSelected instead of uiItem.
        uiSelected = uiItem;

        // Buy by gold.
        if (uiItem.isBuyByGold)
        {
            LShop.OpenPopupBuyItemConfirm("BUY_PACKAGE", uiItem.txtPrice.text + " " + VKLanguage.GetI2LanguageTranslation("GOLD"), uiItem.txtName.text, (isOk) =>
            {
                if (isOk)
                {
                    VKLayerController.Instance.ShowLoading();
                    // Sends the first entry of GetRealPrices as the gold amount along with the
                    // shop id.
                    GameWebService.SendShopBuyPackRequest(uiSelected.dItem.shopid, uiSelected.dItem.GetRealPrices()[0]);
                }
            });
            return;
        }

        // Buy by gao.
        if (LShop.CheckGaoEnough((int) uiItem.price, gao))
        {
            // Reached only when CheckGaoEnough passes for the row's price, truncated to int,
            // against the last known gao; otherwise this method does nothing further itself.
            LShop.OpenPopupBuyItemConfirm("BUY_PACKAGE", uiItem.txtPrice.text, uiItem.txtName.text, (isOk) =>
            {
                if (isOk)
                {
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendBuyPackByGaoRequest(uiSelected.dItem.shopid);
                }
            });
            return;
        }
    }
    #endregion
}
