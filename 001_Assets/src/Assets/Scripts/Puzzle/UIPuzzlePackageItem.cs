/*
 * Binds one puzzle package row to the shop item whose img_id matches packName, fills in its name,
 * icon, reward count and price, and forwards clicks to the owning LPuzzlePackage through
 * PackItemSelect.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using TMPro;
using VKSdk;

public class UIPuzzlePackageItem : MonoBehaviour
{
    public string packName;
    public bool allowLoadNumber;

    [Space(10)] public IAPButton btIAP;
    [Space(10)] public GameObject goBtIAP;
    public GameObject goBtBuy;

    [Space(10)] public Image imgIcon;
    public TMP_Text txtName;
    public TMP_Text txtReward;
    public Text txtPrice;

    [HideInInspector] public DShopItem dItem;
    [HideInInspector] public float price;

    private LPuzzlePackage uiLayer;
    [HideInInspector] public bool isBuyByGold = false;

    #region ACTION
    public void LoadPackage(LPuzzlePackage layer)
    {
        this.uiLayer = layer;
        // Items whose img_id lacks the "callania.tuongky." prefix are treated as gold purchases,
        // and the same prefix is stripped to get the icon id.
        dItem = DatabaseManager.Instance.GetShopItemByImgId(ProductType.PACKAGE, packName);

        // If this package buy by gold.
        isBuyByGold = !dItem.img_id.Contains("callania.tuongky.");

        txtName.text = VKLanguage.GetI2LanguageTranslation(dItem.GetNameKey());

        string strId = dItem.img_id.Replace("callania.tuongky.", "");
        imgIcon.sprite = AssetManager.Instance.GetPackageById(strId);

        int rewardCount = 0;
        if (allowLoadNumber)
        {
            try
            {
                // Takes the text after the first '-' in the first comma-separated part of note;
                // for example, note "a-5,b-2" gives 5 and shows "x5". A malformed note leaves
                // rewardCount at 0 and hides the count.
                int.TryParse(dItem.note.Split(',')[0].Split('-')[1], out rewardCount);
            }
            catch { }
        }

        txtReward.text = (rewardCount > 0) ? "x" + rewardCount : "";

        goBtIAP.SetActive(false);
        goBtBuy.SetActive(true);

        // Set price.
        List<float> prices = dItem.GetRealPrices();
        try
        {
            // An empty price list throws here and is swallowed, leaving price and txtPrice
            // unchanged; price feeds the gao check in PackItemSelect.
            price = prices[0];
            txtPrice.text = VKCommon.ConvertStringMoney(price, ".") + (isBuyByGold ? "" : "G");
        }
        catch
        {
        }
    }

    public void ClearUI()
    {

    }
    #endregion

    #region BUTTON LISTENER
    public void BtItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        uiLayer.PackItemSelect(this);
    }
    #endregion
}
