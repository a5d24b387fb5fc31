/*
 * Shows a popup where the player picks one of several duration and price options for a single shop
 * item, then confirms the purchase. Init passes the item and its parallel price and time lists to
 * the embedded UITabShopOtherItem. It fills one day label and one price label per option, then
 * resets the slide tab to the first option. From then on the slide's current index picks the price
 * and duration used on buy, and the sale-off badge shown on tab change. The popup closes itself
 * only when the confirmation callback reports success.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LShopPopup : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    public VKButtonSlide tabDaySlide;

    [Space(20)]
    public UITabShopOtherItem uiItem;

    [Space(20)]
    public List<GameObject> goDays;
    public List<Text> txtDays;
    public List<Text> txtDayPrices;

    #region LAYER EVENT
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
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
    }
    #endregion

    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        Close();
    }

    public void BtBuyClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Price and duration are read at the slide's current index, so uiItem.prices and
        // uiItem.times must both have an entry for every slide position.
        LShop.OpenPopupConfirm(uiItem.dItem,uiItem.prices[tabDaySlide.currentIndex], uiItem.times[tabDaySlide.currentIndex], (isOk) =>
        {
            if (isOk)
            {
                Close();
            }
        });
    }

    public void OnChangeTab()
    {
        VKAudioController.Instance.PlaySound("tabclick_1", false);
        uiItem.LoadSaleOff(tabDaySlide.currentIndex);
    }

    public void Init(DShopItem data, List<float> prices, List<int> times)
    {
        uiItem.LoadData(data, prices, times);
        // Each option needs matching goDays, txtDays and txtDayPrices slots at the same index.
        // Only slots for existing options are switched on here.
        for (int i = 0; i < uiItem.times.Count; i++)
        {
            goDays[i].SetActive(true);
            string tmp = uiItem.times[i].ToString() + " ";
            // Zero or negative means no expiry and gets the permanent label with no number. 1 gets
            // the singular word, and anything else the plural, e.g. 7 becomes "7 " plus the
            // lowercased plural translation.
            if (uiItem.times[i] <= 0)
            {
                tmp = VKLanguage.GetI2LanguageTranslation("PERMANENT");
            }
            else if (uiItem.times[i] == 1)
            {
                tmp += VKLanguage.GetI2LanguageTranslation("DAY").ToLower();
            }
            else
            {
                tmp += VKLanguage.GetI2LanguageTranslation("DAYS").ToLower();
            }
            txtDays[i].text = tmp;
            txtDayPrices[i].text = VKCommon.ConvertStringMoney(uiItem.prices[i], ",");
        }

        // The slide starts at index 0 so the initial selection matches the first price label and
        // the default buy values.
        tabDaySlide.Init(0);
    }
}
