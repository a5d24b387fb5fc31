/*
 * Makes one pack slot. LoadPackage looks up a package shop item by packName, decides from its
 * img_id whether the price is in gold or gao, and fills in the name, icon, reward count and price.
 * A click reports the slot back through the callback that LoadPackage stored.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using TMPro;
using System.Collections.Generic;
using VKSdk;

public class UIEvalScorePackageItem : MonoBehaviour
{
    /// <summary>
    /// Image id used to find this slot's item among the PACKAGE shop items.
    /// </summary>
    public string packName;
    /// <summary>
    /// When set, the reward count is read from the item's note and shown as "x" plus the number.
    /// </summary>
    public bool allowLoadNumber;

    [Space(10f)] public IAPButton btIAP;
    [Space(10f)] public GameObject goBtIAP;
    public GameObject goBtBuy;

    [Space(10f)] public Image imgIcon;
    public TMP_Text txtName, txtReward;
    public Text txtPrice;

    [HideInInspector] public DShopItem dItem;
    /// <summary>
    /// First price from GetRealPrices. The parent layer compares it with gao before a gao purchase.
    /// </summary>
    [HideInInspector] public float price;
    
    private System.Action<UIEvalScorePackageItem> onCallback;

    [HideInInspector] public bool isBuyByGold;

    public void LoadPackage(System.Action<UIEvalScorePackageItem> callback)
    {
        this.onCallback = callback;
        
        dItem = DatabaseManager.Instance.GetShopItemByImgId(ProductType.PACKAGE, packName);
        // Items whose img_id lacks the "callania.tuongky." prefix are priced in gold. Prefixed
        // items are paid in gao.
        isBuyByGold = !dItem.img_id.Contains("callania.tuongky.");

        txtName.text = VKLanguage.GetI2LanguageTranslation(dItem.GetNameKey());

        string imgName = dItem.img_id.Replace("callania.tuongky.", "");
        imgIcon.sprite = AssetManager.Instance.GetPackageById(imgName);

        int num = 0;
        if(allowLoadNumber)
        {
            try
            {
                // Example: note "12-3,15-1" gives first entry "12-3", then "3", so the label reads
                // "x3". A malformed note leaves num at 0 and the label empty.
                int.TryParse(dItem.note.Split(',')[0].Split('-')[1], out num);
            }
            catch{}
        }
        txtReward.text = num > 0 ? "x" + num : "";

        // Shows the generic buy button and hides the IAP one. The null checks let either object be
        // left unassigned.
        if(goBtIAP != null) goBtIAP.SetActive(false);
        if(goBtBuy != null) goBtBuy.SetActive(true);

        List<float> list = dItem.GetRealPrices();
        try
        {
            this.price = list[0]; 
            // Gao prices get a "G" suffix and gold prices get none. An empty price list throws on
            // list[0], and the empty catch leaves price and the label unchanged.
            txtPrice.text = VKCommon.ConvertStringMoney(price, ".") + (isBuyByGold ? "" : "G");
        }
        catch{}
    }

    public void ClearUI()
    {
    }

    #region EVENT

    public void BtItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Relies on LoadPackage having stored onCallback before the first click.
        onCallback(this);
    }

    #endregion
}
