/*
 * Drives the gold tab of the shop: a timed free-gold reward, gold packs bought with the balance
 * kept in gao, VIP packages and card packages. Init clears the UI, shows spacer objects when the
 * screen ratio is below 1.35, loads free gold, requests the gao balance from the web service, and
 * then builds the gold, VIP and card rows from DatabaseManager shop items. LoadGaoCALLANIA stores
 * that balance for later affordability checks. A purchase runs through LShop.CheckGaoEnough and a
 * confirm popup, records the row in uiItemSelected, and sends a web request behind a loading
 * overlay.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using System.Linq;
using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;

public class TabLShopGoldPackage : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public UITabGoldPackageItem uiGoldFree;

    [Space(10)]
    public List<UITabGoldPackageItem> uiGoldPackages;

    [Space(10)]
    public List<UITabGoldPackageItem> uiVipPackages;

    [Space(10)]
    public List<UITabGoldPackageItem> uiCardPackages;

    [Space(20)]
    public GameObject goBtRestore;
    public GameObject goBtRestoreFake;

    [Space(20)]
    public GameObject goGoldItemPrefab;
    public GameObject goGoldItemContent;

    [Space(20)]
    public GameObject goGaoCallania;
    public GameObject goRefreshGaoCallania;
    public Text txtGaoCallania;

    [Space(20)]
    public GameObject[] goFreeGolds;

    [Space(20)]
    public List<GameObject> goIpadEmptys;

    [Space(20)]
    public LShop lShop;

    /// <summary>
    /// Gold-pack rows built from goGoldItemPrefab at runtime. The list is kept across Init calls
    /// and reused by index, so new rows are created only when there are more items than on any
    /// earlier load.
    /// </summary>
    List<UITabGoldPackageItem> uiGoldGtvs;
    [HideInInspector]
    public UITabGoldPackageItem uiItemSelected;
    [HideInInspector]
    public int gao;

    public void BtFreeGoldClickListener()
    {
        // canGetReward is set by the free-gold row once its countdown reaches zero. If
        // ShowAdReward returns false, the free gold is requested straight from the web service
        // instead.
        if (uiGoldFree.canGetReward)
        {
            if (!VKAdsManager.Instance.ShowAdReward("freegold"))
            {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendGetFreeGoldRequest();
            }

        }
        else
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/FG_TIME_NOT_ENOUGHT", VKNotifyController.TypeNotify.Error);
        }
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtComfirmRestoreClickListener()
    {
        LPopup.OpenPopup("RESTORE", "50_PopupContents/IAP_WANT_RESTORE", "RESTORE", "SKIP", (isOk) =>
        {
            if (isOk)
            {
                // Invoking the hidden restore button's onClick runs whatever handler is wired to
                // it, even though ClearUI keeps that button inactive.
                goBtRestore.GetComponent<Button>().onClick.Invoke();
            }
        });
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtNapGaoClickListener()
    {
        string title = VKLanguage.GetI2LanguageTranslation("PURCHASE");
        LPopup.OpenPopup(title + " gạo", "50_PopupContents/BG_WANT_MORE_GAO", title,"SKIP", (isOk) =>
        {
            if (isOk)
            {
                ThisGameManager.OpenLinkPurchase();
            }
        });
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtRefreshGaoClickListener()
    {
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetGaoCallaniaRequest();
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtVipClickListener(UITabGoldPackageItem uiItem)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        ((LVipPopup)VKLayerController.Instance.ShowLayer("LVipPopup")).Init(uiItem, gao);
    }

    public void BtOtherPackageClickListener(UITabGoldPackageItem uiItem)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // A rename card that the player already owns opens the rename layer instead of starting
        // another purchase.
        if (uiItem.imgName.Equals("renamecard") && uiItem.cardNumber > 0)
        {
            VKSdk.UI.VKLayerController.Instance.ShowLayer("LUpdateName");
            return;
        }

        // The float price is truncated to int before the balance check.
        if (LShop.CheckGaoEnough((int)uiItem.price, gao))
        {
            // For card rows the countdown label holds the formatted price set in
            // ReLoadCardPackage, so that text is what the confirm popup shows.
            LShop.OpenPopupBuyItemConfirm("BUY_CARD", uiItem.timeCountdown.txtCountDown.text, "1 " + uiItem.txtName.text, (isOk) =>
            {
                if (isOk)
                {
                    uiItemSelected = uiItem;
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendBuyCardByGaoRequest(uiItem.dItem.shopid);
                }
            });
        }
    }

    public void Init()
    {
        ClearUI();
        gameObject.SetActive(true);

        if (VKLayerController.Instance.screenRatio < 1.35f)
        {
            goIpadEmptys.ForEach(a => a.SetActive(true));
        }

        LoadFreeGold();

        VKSdk.UI.VKLayerController.Instance.ShowLoading();
        // The balance request is sent before the rows are built, but the rows render from local
        // DatabaseManager data and do not wait for the reply.
        GameWebService.SendGetGaoCallaniaRequest();

        LoadGoldCALLANIA();
        LoadVIP();
        LoadCard();
    }

    public void ClearUI()
    {
        //Tắt nút vì ko bao giờ sử dụng nữa
        goBtRestore.SetActive(false);
        goBtRestoreFake.SetActive(false);
        goGaoCallania.SetActive(false);
        goRefreshGaoCallania.SetActive(false);
        uiGoldFree.ClearUI();
        // uiGoldGtvs stays null until the first LoadGoldCALLANIA, which can be after the first
        // ClearUI.
        if (uiGoldGtvs != null)
        {
            uiGoldGtvs.ForEach(a => a.gameObject.SetActive(false));
        }
        uiVipPackages.ForEach(a => a.ClearUI());
        uiCardPackages.ForEach(a => a.ClearUI());

        goIpadEmptys.ForEach(a => a.SetActive(false));
    }

    public void Close()
    {
        ClearUI();
        gameObject.SetActive(false);
    }

    public void LoadFreeGold()
    {
        DFreeGold freeGold = DatabaseManager._freeGold;
        // Server time is refreshed first so the remaining seconds are measured against the current
        // time.
        DatabaseManager._items.UpdateServerTime();
        double seconds = freeGold.Countdown(DatabaseManager._items.timeServer);

        // Exactly one of the two free-gold objects is active. Index 1 needs both a finished
        // countdown and an available video ad; index 0 covers every other case.
        goFreeGolds[1].SetActive(seconds <= 0 && VKAdsManager.Instance.IsHaveVideoAds());
        goFreeGolds[0].SetActive(!goFreeGolds[1].activeSelf);

        // free_gold is parsed with int.Parse, so a non-integer value throws here before the row is
        // filled.
        uiGoldFree.LoadFreeGold(this, int.Parse(freeGold.free_gold), seconds);
    }

    public void LoadIAP()
    {
        List<DShopItem> shopItems = DatabaseManager.Instance.GetShopItemsByType((int)ProductType.GOLD_CALLANIA);

        uiGoldPackages.ForEach(item =>
        {
            // Rows match shop items by their IAP product id. When nothing matches, temp is null
            // and LoadGoldIAP only sets the icon and shows the row.
            DShopItem temp = shopItems.FirstOrDefault(a => a.img_id.Equals(item.btIAP.productId));
            item.LoadGoldIAP(temp,this);
        });

        goGaoCallania.SetActive(false);
        goRefreshGaoCallania.SetActive(false);
    }

    public void OpenLinkPurchase()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        ThisGameManager.OpenLinkPurchase();
        MenuBarController.Instance.CallaniaPurchaseCheck(Banner.TypePurchase.GOLD);
    }

    void LoadGoldCALLANIA()
    {
        if (uiGoldGtvs == null)
        {
            uiGoldGtvs = new List<UITabGoldPackageItem>();
        }

        // The static gold-pack rows are hidden and replaced by the runtime rows built below.
        uiGoldPackages.ForEach(a => a.gameObject.SetActive(false));

        // Items are sorted by real_price ascending, and any img_id containing "tuongky" is
        // dropped. Row i shows the i-th cheapest, e.g. 5 items with 3 existing rows reuses those 3
        // and creates 2 more. Surplus rows stay hidden from ClearUI.
        List<DShopItem> shopItems = DatabaseManager.Instance.GetShopItemsByType((int)ProductType.GOLD_CALLANIA).OrderBy(a => a.real_price).ToList();
        shopItems.RemoveAll(a => a.img_id.Contains("tuongky"));
        for (int i = 0; i < shopItems.Count; i++)
        {
            UITabGoldPackageItem temp = null;
            if (i < uiGoldGtvs.Count)
            {
                temp = uiGoldGtvs[i];
            }
            else
            {
                temp = VKCommon.CreateGameObject<UITabGoldPackageItem>(goGoldItemPrefab, goGoldItemContent);
                uiGoldGtvs.Add(temp);
            }

            temp.LoadGoldCALLANIA(shopItems[i], this);
        }

        goGaoCallania.SetActive(true);
        goRefreshGaoCallania.SetActive(true);
        goBtRestore.SetActive(false);
        goBtRestoreFake.SetActive(false);
    }

    public void LoadGaoCALLANIA(int gao)
    {
        this.gao = gao;
        // The balance is kept as a raw int for price checks and formatted only for display.
        txtGaoCallania.text = VKCommon.ConvertStringMoney(gao, ".");
    }

    public void ItemGoldSelect(UITabGoldPackageItem uiItem)
    {
        if (LShop.CheckGaoEnough((int)uiItem.price, gao))
        {
            LShop.OpenPopupBuyItemConfirm("BUY_GOLD", uiItem.txtPrice.text, uiItem.txtReward.text + " " + VKLanguage.GetI2LanguageTranslation("GOLD"), (isOk) =>
            {
                if (isOk)
                {
                    uiItemSelected = uiItem;
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendBuyGoldByGaoRequest(uiItem.dItem.shopid);
                }
            });
        }
    }

    public void LoadVIP()
    {
        // With allowIAP false, every VIP row hides its IAP button and shows its price in gao.
        bool allowIAP = false;

        List<DShopItem> shopItems = DatabaseManager.Instance.GetShopItemsByType((int)ProductType.VIP);
        uiVipPackages.ForEach(item =>
        {
            // Matching uses Contains, so the first item whose img_id contains the row's imgName is
            // taken.
            DShopItem temp = shopItems.FirstOrDefault(a => a.img_id.Contains(item.imgName));
            item.LoadVIPPackage(temp, this, allowIAP);
        });
    }

    public void LoadCard()
    {
        List<DShopItem> shopItems = DatabaseManager.Instance.GetShopItemsByType((int)ProductType.THEME);
        uiCardPackages.ForEach(item =>
        {
            DShopItem temp = shopItems.FirstOrDefault(a => a.img_id.Contains(item.imgName));
            item.LoadCardPackage(temp, this);
        });
    }

    public void ReloadCard(string imgId)
    {
        // A null or empty id reloads every card row. Otherwise only the row whose imgName equals
        // imgId exactly is reloaded, and no match does nothing.
        if (string.IsNullOrEmpty(imgId))
        {
            uiCardPackages.ForEach(a => a.ReLoadCardPackage());
            return;
        }

        UITabGoldPackageItem tempGo = uiCardPackages.FirstOrDefault(a => a.imgName.Equals(imgId));
        if (tempGo != null)
        {
            tempGo.ReLoadCardPackage();
        }
    }
}
