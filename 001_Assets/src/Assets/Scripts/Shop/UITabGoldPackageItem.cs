/*
 * Represents one row of the gold tab. The same component serves as a free-gold reward, an IAP gold
 * pack, a gold pack bought with gao, a VIP package or a card package, depending on which Load
 * method runs. Each Load stores the DShopItem and the owning tab, fills icon and texts, and sets
 * the sale-off badge before LoadHot decides on the hot badge. price holds the first real price for
 * the tab's balance checks. timeCountdown doubles as the row's action label, showing a price, the
 * time left, a live countdown or an action word.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UITabGoldPackageItem : MonoBehaviour
{
    public IAPButton btIAP;
    public VKCountDownLite timeCountdown;
    public string imgName;
    public bool allowUseCard;

    public Image imgIcon;
    public TMP_Text txtName;
    public TMP_Text txtReward;
    public Text txtPrice;
    public Text txtSaleOff;
    public GameObject goSaleOff;
    public GameObject goHot;
    public GameObject goNotify;

    [HideInInspector]
    public bool canGetReward;
    [HideInInspector]
    public DShopItem dItem;
    [HideInInspector]
    public float price;

    /// <summary>
    /// Set by every Load method; BtItemClickListener calls through it, so the row must be loaded
    /// before it is clicked.
    /// </summary>
    TabLShopGoldPackage uiTab;
    /// <summary>
    /// Owned card count, recomputed in ReLoadCardPackage and read by the tab to choose between
    /// using and buying a card.
    /// </summary>
    public int cardNumber;

    public void LoadFreeGold(TabLShopGoldPackage tab, int goldReward, double seconds)
    {
        uiTab = tab;

        txtReward.text = VKCommon.ConvertStringMoney(goldReward, ".");

        if (!string.IsNullOrEmpty(imgName))
        {
            imgIcon.sprite = AssetManager.Instance.GetGoldById(imgName);
        }

        //Load time.
        if (seconds <= 0)
        {
            canGetReward = true;
            timeCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("RECEIVE"), true);
            if (goNotify != null)
            {
                goNotify.SetActive(true);
            }
            

            return;
        }

        if (goNotify != null)
        {
            goNotify.SetActive(false);
        }
        timeCountdown.SetSeconds((float)seconds);
        timeCountdown.StartCountDown();
        // The completion callback is assigned after StartCountDown. When the countdown ends, it
        // switches the row to the claimable state, like the seconds <= 0 branch above.
        timeCountdown.OnCountDownComplete = () =>
        {
            canGetReward = true;
            timeCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("RECEIVE"), true);

            if (goNotify != null)
            {
                goNotify.SetActive(true);
            }
        };
    }

    public void LoadGoldIAP(DShopItem data, TabLShopGoldPackage tab)
    {
        dItem = data;
        uiTab = tab;

        if (!string.IsNullOrEmpty(imgName))
        {
            imgIcon.sprite = AssetManager.Instance.GetGoldById(imgName);
        }

        //Gọi trước để khởi tạo.
        if (data != null)
        {
            data.GetPrices();
            data.GetRealPrices();
            LoadDataGold(data,false);
        }

        gameObject.SetActive(true);
    }

    public void LoadGoldCALLANIA(DShopItem data, TabLShopGoldPackage tab)
    {
        dItem = data;
        uiTab = tab;

        data.GetPrices();
        List<float> prices = data.GetRealPrices();
        LoadDataGold(data);

        // An empty price list makes prices[0] throw. The exception is swallowed, so price and
        // txtPrice keep their earlier values.
        try
        {
            price = prices[0];
            txtPrice.text = VKCommon.ConvertStringMoney(price, ".") + "G";
        }
        catch
        {

        }

        gameObject.SetActive(true);
    }

    public void LoadDataGold(DShopItem data, bool allowLoadIcon = true)
    {
        dItem = data;

        try
        {
            // time_expire holds the gold amount shown as the reward. If it does not parse as a
            // number, the old text is kept.
            txtReward.text = VKCommon.ConvertStringMoney(double.Parse(dItem.time_expire), ".");
        }
        catch
        {

        }

        if (allowLoadIcon)
        {
            imgIcon.sprite = AssetManager.Instance.GetGoldById(data.img_id);
        }

        txtName.text = data.produc_name;

        float saleOffPercent = data.SaleOff();
        goSaleOff.SetActive(saleOffPercent > 0);
        // The percentage text is written even when the badge is hidden, e.g. 0 gives "0%".
        txtSaleOff.text = saleOffPercent.ToString("0") + "%";

        LoadHot();
    }

    public void LoadHot()
    {
        // The hot badge shows only when the sale-off badge is off and is_hot is "1". Because of
        // this, goSaleOff must be set before LoadHot is called.
        if (!goSaleOff.activeSelf && !string.IsNullOrEmpty(dItem.is_hot) && dItem.is_hot.Equals("1"))
        {
            goHot.SetActive(true);
        }
        else
        {
            goHot.SetActive(false);
        }
    }

    public void LoadVIPPackage(DShopItem data, TabLShopGoldPackage tab,bool isIAP)
    {
        dItem = data;
        uiTab = tab;
        btIAP.gameObject.SetActive(isIAP);

        imgIcon.sprite = AssetManager.Instance.GetVipById(imgName);
        imgIcon.SetNativeSize();

        data.GetPrices();
        List<float> prices = data.GetRealPrices();

        // In gao mode the countdown label shows the price. In IAP mode it is blanked and the IAP
        // button handles the price.
        if (!isIAP)
        {
            try
            {
                price = prices[0];
                timeCountdown.ShowTextOnly(VKCommon.ConvertStringMoney(price, ".") + "G");
            }
            catch
            {

            }
        }
        else
        {
            timeCountdown.ShowTextOnly("");
        }

        float saleOffPercent = data.SaleOff();
        goSaleOff.SetActive(saleOffPercent > 0);
        txtSaleOff.text = saleOffPercent.ToString("0") + "%";

        //Load hot.
        LoadHot();

        DBagItem temp = DatabaseManager.Instance.GetBagItem(ProductType.VIP, dItem.img_id);
        // -1 stands for "not owned", so the expiry branch below is skipped and the price label
        // stays.
        double seconds = -1;

        if (temp != null)
        {
            seconds = temp.GetSecondsExpire(DatabaseManager._items.timeServer);
        }

        if (goNotify != null)
        {
            goNotify.SetActive(false);
        }

        if (seconds > 0)
        {
            btIAP.gameObject.SetActive(false);
            // For a VIP package that is owned and already collected, whole days left are shown,
            // e.g. 200000 seconds is 2 days and uses the plural text. Under one day, e.g. 50000
            // seconds, a live countdown runs instead. An owned VIP not yet collected shows the
            // notify dot and the RECEIVE label.
            if (DatabaseManager._userCache.IsVipReceived(dItem.img_id) || (DatabaseManager._freeGold != null && DatabaseManager._freeGold.IsVipReceived(data.shopid)))
            {
                int days = (int)(seconds / 86400);
                if (days > 0)
                {
                    timeCountdown.ShowTextOnly(string.Format(days == 1 ? VKLanguage.GetI2LanguageTranslation("DAY_LEFT") : VKLanguage.GetI2LanguageTranslation("DAYS_LEFT"), days));
                }
                else
                {
                    timeCountdown.SetSeconds((float)seconds);
                    timeCountdown.StartCountDown();
                }
            }
            else
            {
                if (goNotify != null)
                {
                    goNotify.SetActive(true);
                }
                timeCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("RECEIVE"), true);
            }
        }
        gameObject.SetActive(true);
    }


    public void LoadCardPackage(DShopItem data, TabLShopGoldPackage tab)
    {
        dItem = data;
        uiTab = tab;
        btIAP.gameObject.SetActive(false);

        imgIcon.sprite = AssetManager.Instance.GetOtherById(imgName);
        imgIcon.SetNativeSize();

        ReLoadCardPackage();
        gameObject.SetActive(true);
    }

    public void ReLoadCardPackage()
    {
        if (dItem == null)
        {
            return;
        }

        DBagItem temp = DatabaseManager.Instance.GetBagItem(ProductType.CARD, dItem.img_id);
        cardNumber = 0;
        if (temp != null)
        {
            cardNumber = temp.GetNumber();
        }

        // A zero count leaves the reward text empty instead of showing 0.
        if (cardNumber > 0)
        {
            txtReward.text = cardNumber.ToString();
        }
        else
        {
            txtReward.text ="";
        }

        //Là tẩy tên thì hiển thị nút sử dụng.
        if (allowUseCard && cardNumber > 0)
        {
            timeCountdown.ShowTextOnly(VKLanguage.GetI2LanguageTranslation("USE"), true);
            goSaleOff.SetActive(false);
            goHot.SetActive(false);
            txtSaleOff.text = "";
            // This early return skips the price update, so price keeps whatever value it had
            // before.
            return;
        }

        dItem.GetPrices();
        List<float> prices = dItem.GetRealPrices();

        try
        {
            price = prices[0];
            timeCountdown.ShowTextOnly(VKCommon.ConvertStringMoney(price, ".") + "G");
        }
        catch
        {

        }


        float saleOffPercent = dItem.SaleOff();
        goSaleOff.SetActive(saleOffPercent > 0);
        txtSaleOff.text = saleOffPercent.ToString("0") + "%";

        LoadHot();
    }

    /// <summary>
    /// Only stops the countdown and hides the notify dot. OnCountDownComplete and the texts are
    /// left as they are.
    /// </summary>
    public void ClearUI()
    {
        if (goNotify != null)
        {
            goNotify.SetActive(false);
        }

        if (timeCountdown!=null)
        {
            timeCountdown.StopCountDown();
        }
    }

    public void BtItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Clicks go to the tab's gold-for-gao purchase flow, which uses price and dItem from the
        // last Load.
        uiTab.ItemGoldSelect(this);
    }
}
