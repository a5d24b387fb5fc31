/*
 * Offers eval-score packs for gold or gao, plus one free item that is earned by watching a
 * rewarded ad. ShowLayer subscribes to web-service replies, ad results and the countdown's
 * completion event, and HideLayer removes all three, so the handlers act only while the layer is
 * shown. On the free path, the button shows the freeevalscore ad and OnAdsResponse sends
 * SendAdsFreeEvalScore after a reward. That reply bumps the counter, grants one card, stamps
 * lastFree, and LoadFree starts a 30-second cooldown. Purchases go through PackItemSelect and
 * uiSelected, and the reply handler grants the items in the pack's note.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using VKSdk.WebService;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using System;
using LitJson;

public class LEvalScorePackage : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public List<UIEvalScorePackageItem> uiPacks;

    [Space(20f)]
    public Image imgFreeIcon;
    public Text txtFreeNum;
    public GameObject goFreeCountDown;
    public VKCountDownLite vkFreeCountDown;

    [Space(20f)] public GameObject goGaoCallania;
    public GameObject goRefreshGaoCallania;
    public Text txtGaoCallania;
    public Text txtGold;

    /// <summary>
    /// Pack chosen most recently. The buyPackByGao and shopBuyPack replies read its note to grant
    /// items.
    /// </summary>
    private UIEvalScorePackageItem uiSelected;
    public Action onReloadCallback;

    /// <summary>
    /// Cached gao from the last getGaoCallania reply. It is 0 before that reply arrives.
    /// </summary>
    private int gao;

    /// <summary>
    /// A static field, so the cooldown survives hiding and reopening the layer. MinValue means no
    /// free claim since the class was loaded.
    /// </summary>
    public static DateTime lastFree = DateTime.MinValue;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        VKAdsManager.Instance.AddListener(OnAdsResponse);
        // When the countdown completes, the cooldown overlay is hidden. The handler is removed
        // again in HideLayer.
        vkFreeCountDown.OnCountDownComplete += OnFreeCountDownDone;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetGaoCallaniaRequest();

        goGaoCallania.SetActive(true);
        goRefreshGaoCallania.SetActive(true);

        LoadGold();
        // LoadFree reads DatabaseManager._freeGold directly, so that data has to be loaded before
        // the layer is shown.
        LoadFree();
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

        uiPacks.ForEach((a) =>
        {
            a.ClearUI();
        });

        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        VKAdsManager.Instance.RemoveListener(OnAdsResponse);
        vkFreeCountDown.OnCountDownComplete -= OnFreeCountDownDone;
    }

    #region EVENT

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtFreeEvalScoreClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The ad is tried only when free data exists and still reports an eval-score ad as
        // available.
        if(DatabaseManager._freeGold != null && DatabaseManager._freeGold.HasAdsEvalScore())
        {
            // If no ad can be shown, a notice is raised and no request is sent.
            if(!VKAdsManager.Instance.ShowAdReward("freeevalscore")) VKNotifyController.Instance.AddNotify("0_Ads/ADNOT_LOAD_YET", VKNotifyController.TypeNotify.Other);
        }
    }

    public void BtNapGaoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        string msg_purchase = VKLanguage.GetI2LanguageTranslation("PURCHASE");
        LPopup.OpenPopup((msg_purchase + " gạo"), "50_PopupContents/BG_WANT_MORE_GAO", msg_purchase, "SKIP", (isOk) =>
        {
            if(isOk)
            {
                ThisGameManager.OpenLinkPurchase();
            }
        }, false);
    }

    public void BtRefreshGaoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetGaoCallaniaRequest();
    }

    #endregion

    #region ACTION

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        // adsFreeEvalScore is the reply to the request that OnAdsResponse sends after a rewarded
        // ad.
        if(code.Equals("adsFreeEvalScore"))
        {
            VKLayerController.Instance.HideLoading();
            if(status == VKWebServiceStatus.OK)
            {
                // The local counter is incremented so the current/max label updated by LoadFree
                // below reflects the claim without a refetch.
                if(DatabaseManager._freeGold != null) DatabaseManager._freeGold.ads_eval_score_current++;

                DShopItem itemShop = DatabaseManager.Instance.GetShopItemByImgId(ProductType.CARD, "callania.tuongky.evalscore");
                if(itemShop != null)
                {
                    // Builds a reward string in the same id-count form that pack notes use. Shop
                    // id 12, for example, gives "12-1", which is one card.
                    List<DRewardItem> listItemReward = DatabaseManager.Instance.AddUserItemFromReward(itemShop.shopid + "-" + 1);
                    if(listItemReward != null)
                    {
                        LReward layer = VKLayerController.Instance.ShowLayer("LReward") as LReward;
                        layer.Init(listItemReward, "");
                    }
                }

                // The timestamp is set before LoadFree so the countdown restarts from the full 30
                // seconds.
                lastFree = DateTime.Now;

                LoadFree();
                if(onReloadCallback != null) onReloadCallback();
            }
        }
        else if(code.Equals("buyPackByGao"))
        {
            if(status == VKWebServiceStatus.OK)
            {
                List<DRewardItem> listItemReward = DatabaseManager.Instance.AddUserItemFromReward(uiSelected.dItem.note);
                if(listItemReward != null && listItemReward.Count > 0)
                {
                    LReward layer = VKLayerController.Instance.ShowLayer("LReward") as LReward;
                    layer.Init(listItemReward, "0_EvalScore/EVALSCORE_ITEM");
                }

                // The overlay stays up on this path until the getGaoCallania reply hides it.
                GameWebService.SendGetGaoCallaniaRequest();

                ThisGameManager.Instance.ReloadPackageDone();

                //NO SHOW ADS
                VKAdsManager.Instance.SetIgnoreIntersAds(true);

                if(onReloadCallback != null) onReloadCallback();
            }
            else
            {
                VKLayerController.Instance.HideLoading();
            }
        }
        else if(code.Equals("getGaoCallania"))
        {
            VKLayerController.Instance.HideLoading();
            if(status == VKWebServiceStatus.OK)
            {
                try
                {
                    // A non-numeric reply throws, and the empty catch keeps the previous gao value
                    // and label.
                    gao = int.Parse(data);
                    txtGaoCallania.text = VKCommon.ConvertStringMoney(gao, ".");
                }
                catch{}
            }
        }
        else if(code.Equals("shopBuyPack"))
        {
            VKLayerController.Instance.HideLoading();
            if(status == VKWebServiceStatus.OK)
            {
                VKAudioController.Instance.PlaySound("done");
                // money from the DPaymentDone JSON is parsed as a long for UpdateUserGold.
                // LoadGold below then redraws the label from the cache.
                DPaymentDone dPayDone = JsonMapper.ToObject<DPaymentDone>(data);
                DatabaseManager.Instance.UpdateUserGold(long.Parse(dPayDone.money));
                List<DRewardItem> listItemReward = DatabaseManager.Instance.AddUserItemFromReward(uiSelected.dItem.note);
                if(listItemReward != null && listItemReward.Count > 0)
                {
                    LReward layer = VKLayerController.Instance.ShowLayer("LReward") as LReward;
                    layer.Init(listItemReward, "0_EvalScore/EVALSCORE_ITEM");
                }

                ThisGameManager.Instance.ReloadPackageDone();

                LoadGold();
                if(onReloadCallback != null) onReloadCallback();
            }
        }
    }

    /// <summary>
    /// Acts only on a rewarded result with the freeevalscore code. An unrewarded result or any
    /// other code does nothing.
    /// </summary>
    public void OnAdsResponse(string code, bool isRewarded)
    {
        if(isRewarded)
        {
            if(code.Equals("freeevalscore"))
            {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendAdsFreeEvalScore();
            }
        }
    }

    public void OnFreeCountDownDone()
    {
        goFreeCountDown.SetActive(false);
    }

    #endregion

    #region OTHER

    /// <summary>
    /// Must run before any pack click so that every slot has loaded its data and has a callback.
    /// </summary>
    public void Init(Action reloadCallback)
    {
        this.onReloadCallback = reloadCallback;
        
        uiPacks.ForEach((a) =>
        {
            a.LoadPackage(PackItemSelect);
        });
    }

    /// <summary>
    /// Sets the free item's icon and its current/max label, for example "2/5", then resumes any
    /// cooldown still running from lastFree.
    /// </summary>
    public void LoadFree()
    {
        DFreeGold dFree = DatabaseManager._freeGold;

        // Stripping the prefix leaves "evalscore" as the asset id, which is the same rule the pack
        // slots use for their icons.
        imgFreeIcon.sprite = AssetManager.Instance.GetPackageById("callania.tuongky.evalscore".Replace("callania.tuongky.", ""));
        txtFreeNum.text = dFree.ads_eval_score_current.ToString() + "/" + dFree.ads_eval_score_max;

        if(lastFree != DateTime.MinValue)
        {
            // Example: 12.7 seconds after a claim, (int)12.7 is 12, so the countdown is set to 18.
            // At 30 seconds or more, the overlay state is left as it is.
            double dis = (DateTime.Now - lastFree).TotalSeconds;
            if(dis < 30f)
            {
                goFreeCountDown.SetActive(true);
                vkFreeCountDown.SetSeconds(30 - (int)dis);
                vkFreeCountDown.StartCountDown();
            }
        }
    }

    public void LoadGold()
    {
        txtGold.text = VKCommon.ConvertStringMoney(DatabaseManager._user.gold_money);
    }

    /// <summary>
    /// Routes the choice the same way as the other pack layer. Gold packs confirm at once, and gao
    /// packs confirm only if CheckGaoEnough accepts price against the cached gao.
    /// </summary>
    public void PackItemSelect(UIEvalScorePackageItem uiItem)
    {
        uiSelected = uiItem;
        if(uiItem.isBuyByGold)
        {
            LShop.OpenPopupBuyItemConfirm("BUY_PACKAGE", uiItem.txtPrice.text + " " + VKLanguage.GetI2LanguageTranslation("GOLD"), uiItem.txtName.text, (isOk) =>
            {
                if(isOk)
                {
                    VKLayerController.Instance.ShowLoading();
                    // Sends the shop id and the first real price, which is read from uiSelected at
                    // confirmation time.
                    GameWebService.SendShopBuyPackRequest(uiSelected.dItem.shopid, uiSelected.dItem.GetRealPrices()[0]);
                }
            });
        }
        else
        {
            if(LShop.CheckGaoEnough((int)uiItem.price, gao))
            {
                LShop.OpenPopupBuyItemConfirm("BUY_PACKAGE", uiItem.txtPrice.text, uiItem.txtName.text, (isOk) =>
                {
                    if(isOk)
                    {
                        VKLayerController.Instance.ShowLoading();
                        GameWebService.SendBuyPackByGaoRequest(uiSelected.dItem.shopid);
                    }
                });
            }
        }
    }

    #endregion
}
