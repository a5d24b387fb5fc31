/*
 * Shows one shop row for an avatar, border or sticker item. It holds the item's parallel price and
 * duration lists, shows icon, localized name, sale-off and hot badges, and an owned marker.
 * LoadItem fills it for TabLShopOther and shows the first price. LShopPopup calls LoadData
 * directly and refreshes the sale-off badge per option through LoadSaleOff. Clicks reach the
 * owning tab only while the owned marker is hidden.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UITabShopOtherItem : MonoBehaviour
{

    public Image imgIcon;
    public TMP_Text txtName;
    public Text txtPrice;
    public Text txtSaleOff;
    public GameObject goSaleOff;
    public GameObject goHot;
    public GameObject goBuyed;

    /// <summary>
    /// Icon sizes by type: index 0 avatar, 1 border, 2 sticker, so at least three entries are
    /// needed.
    /// </summary>
    public Vector2[] iconSizes;

    [HideInInspector]
    public List<float> prices;
    [HideInInspector]
    public List<int> times;
    /// <summary>
    /// Item last loaded. LoadSaleOff, LoadHot and LoadBuyed all read it, so one of the Load methods
    /// must run first.
    /// </summary>
    public DShopItem dItem;

    TabLShopOther uiTab;

    public void LoadItem(DShopItem data, TabLShopOther tab)
    {
        uiTab = tab;
        data.GetPrices();
        // GetPrices runs before GetRealPrices and GetTimeExpires, the same order used for every
        // shop item in these files.
        LoadData(data, data.GetRealPrices(), data.GetTimeExpires());

        // Requires at least one price; an empty list throws here.
        txtPrice.text = VKCommon.ConvertStringMoney(prices[0], ",");

        LoadBuyed();
        gameObject.SetActive(true);
    }

    public void LoadData(DShopItem data,List<float> priceTemps, List<int> timeTemps)
    {
        dItem = data;
        prices = priceTemps;
        times = timeTemps;

        // Types other than the three handled keep the current icon and an empty prefix, so the
        // name key is just the uppercased img_id.
        ProductType type = (ProductType)int.Parse(data.product_type_id);
        string transPreFix = "";
        switch (type)
        {
            case ProductType.AVATAR:
                imgIcon.sprite = AssetManager.Instance.GetAvatarById(data.img_id);
                imgIcon.rectTransform.sizeDelta = iconSizes[0];
                transPreFix = "5_Shops/AVATAR_";
                break;

            case ProductType.BORDER:
                imgIcon.sprite = AssetManager.Instance.GetAvatarBorderById(data.img_id);
                imgIcon.rectTransform.sizeDelta = iconSizes[1];
                transPreFix = "5_Shops/BORDER_";
                break;

            case ProductType.STICKER:
                imgIcon.sprite = AssetManager.Instance.GetStickerById(data.img_id);
                imgIcon.rectTransform.sizeDelta = iconSizes[2];
                transPreFix = "5_Shops/STICKER_";
                break;
        }

        // The key joins the type prefix with the uppercased image id, e.g. an AVATAR with img_id
        // "cat" uses "5_Shops/AVATAR_CAT".
        txtName.text = VKLanguage.GetI2LanguageTranslation(transPreFix + data.img_id.ToUpper(),data.produc_name);

        float saleOffPercent = data.SaleOff();
        goSaleOff.SetActive(saleOffPercent > 0);
        txtSaleOff.text = saleOffPercent.ToString("0") + "%";

        LoadHot();
    }

    public void LoadSaleOff(int indexPrice)
    {
        // Badges follow the option at indexPrice, so they change with the popup's selected
        // duration.
        float saleOffPercent = dItem.SaleOffById(indexPrice);
        goSaleOff.SetActive(saleOffPercent > 0);
        txtSaleOff.text = saleOffPercent.ToString("0") + "%";

        LoadHot();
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
        // Needs uiTab for the product type, so it depends on LoadItem having run.
        goBuyed.SetActive(DatabaseManager.Instance.CheckShopBuyedForever(dItem.img_id, uiTab.currentType));
    }

    public void BtItemClickListener()
    {
        // A row without an owned marker is always clickable.
        if (goBuyed == null || !goBuyed.activeSelf)
        {
            uiTab.SelectItem(this);
        }
    }
}
