/*
 * Shows one board entry in the shop list, with name, icon, first price, and sale, hot and bought
 * badges. LoadItem binds it to a shop record and keeps parallel lists of prices and durations that
 * the tab reads by the same index. Clicking it asks the owning tab to select it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;

public class UITabShopBoardItem : MonoBehaviour
{
    #region Variables

    public Button btItem;
    public Image imgIcon;
    public TMP_Text txtName;
    public Text txtPrice;
    public Text txtSaleOff;

    public GameObject goSaleOff;
    public GameObject goHot;
    public GameObject goBuyed;

    [HideInInspector]
    public List<float> prices;
    [HideInInspector]
    public List<int> times;

    public DShopItem dItem;
    private TabLShopBoard uiTab;

    #endregion

    #region Actions

    public void LoadItem(DShopItem data, TabLShopBoard tab)
    {
        this.ClearUI();

        this.dItem = data;
        this.uiTab = tab;
        // GetPrices is called before GetRealPrices and GetTimeExpires, and this order is kept.
        data.GetPrices();
        this.prices = data.GetRealPrices();
        this.times = data.GetTimeExpires();

        this.txtName.text = VKLanguage.GetI2LanguageTranslation("5_Shops/BOARD_" + data.img_id.ToUpper(), data.produc_name);
        // The list shows only the first price, so the record must give at least one.
        this.txtPrice.text = VKCommon.ConvertStringMoney(prices[0]);
        this.imgIcon.sprite = AssetManager.Instance.GetBoardById(data.img_id);

        float saleoff = data.SaleOff();
        goSaleOff.SetActive(saleoff > 0);
        // The percent is rounded with no decimals, so 12.6 shows as "13%". The text is set even
        // when the badge stays hidden.
        txtSaleOff.text = saleoff.ToString("0") + "%";
        // Runs after the sale badge is set, because the hot badge is shown only when no sale badge
        // is active and is_hot is exactly "1".
        LoadHot();
        LoadBuyed();

        this.gameObject.SetActive(true);
    }

    public void LoadHot()
    {
        if (!goSaleOff.activeSelf && !string.IsNullOrEmpty(dItem.is_hot) && dItem.is_hot.Equals("1"))
        {
            goHot.SetActive(true);
        }
        else
        {
            goHot.SetActive(false);
        }
    }

    public void LoadBuyed()
    {
        // The bought badge follows the forever-ownership check for this board's image id.
        goBuyed.SetActive(DatabaseManager.Instance.CheckShopBuyedForever(this.dItem.img_id, ProductType.BOARD));
    }

    void ClearUI()
    {
        // Resets the reused view, including the button that SelectItem may have disabled.
        btItem.interactable = true;
        goSaleOff.SetActive(false);
        goHot.SetActive(false);
        goBuyed.SetActive(false);
    }

    #endregion

    #region Buttons

    public void BtItemClickListener()
    {
        this.uiTab.SelectItem(this);
    }

    #endregion

    #region Normal
    #endregion
}
