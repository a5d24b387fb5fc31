/*
 * Lists the shop items of one product type (avatar, border or sticker), reusing row objects and
 * padding with placeholders up to three slots. SelectItem either opens LShopPopup for items with
 * several price options or goes straight to the purchase confirm for single-price items. After a
 * purchase succeeds, BuySuccess records a first-purchase analytics event for the type and marks
 * the selected row as bought.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class TabLShopOther : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public GameObject goOtherPrefab;
    public GameObject goOtherContent;

    [Space(20)]
    public List<GameObject> goItemNones;

    [Space(20)]
    public LShop lShop;

    [HideInInspector]
    public List<UITabShopOtherItem> uiItems;
    [HideInInspector]
    public UITabShopOtherItem uiItemSelected;
    /// <summary>
    /// Type whose items are listed. LoadData queries by it, BuySuccess switches on it, and rows
    /// read it to check ownership.
    /// </summary>
    public ProductType currentType;

    public void Init(ProductType shopType)
    {
        // Clearing here and again in LoadData is harmless, because ClearUI only hides objects.
        ClearUI();

        currentType = shopType;
        LoadData();
        gameObject.SetActive(true);
    }

    public void LoadData()
    {
        ClearUI();
        List<DShopItem> shopItems = DatabaseManager.Instance.GetShopItemsByType((int)currentType);
        for (int i = 0; i < shopItems.Count; i++)
        {
            UITabShopOtherItem temp = null;
            // Rows are reused by index. Extra rows from an earlier, longer list stay hidden
            // because ClearUI ran first.
            if (i<uiItems.Count)
            {
                temp = uiItems[i];
            }
            else
            {
                temp = VKCommon.CreateGameObject<UITabShopOtherItem>(goOtherPrefab, goOtherContent);
                uiItems.Add(temp);
            }
            
            temp.LoadItem(shopItems[i], this);
        }

        // Placeholders fill the list up to three visible slots and are moved after the real rows.
        // For example, 1 item shows goItemNones[0] and [1]; with 3 or more items this loop does
        // not run.
        for (int i = 0; i < 3 - shopItems.Count; i++)
        {
            goItemNones[i].SetActive(true);
            goItemNones[i].transform.SetAsLastSibling();
        }
    }

    public void SelectItem(UITabShopOtherItem uiItem)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        uiItemSelected = uiItem;
        // More than one price opens the option popup. A single price confirms directly with -99 as
        // the time argument and a callback that does nothing.
        if (uiItem.prices.Count > 1)
        {
            ((LShopPopup)VKLayerController.Instance.ShowLayer("LShopPopup")).Init(uiItem.dItem, uiItem.prices, uiItem.times);
            return;
        }

        LShop.OpenPopupConfirm(uiItem.dItem, uiItem.prices[0], -99, (isOk) =>
        {

        });
    }

    public void ClearUI()
    {
        uiItems.ForEach(a => a.gameObject.SetActive(false));
        goItemNones.ForEach(a => a.SetActive(false));
    }

    public void Close()
    {
        gameObject.SetActive(false);
        ClearUI();
    }

    /// <summary>
    /// Analytics fire only for the three listed types. uiItemSelected must already be set by
    /// SelectItem, because it is marked as bought unconditionally.
    /// </summary>
    public void BuySuccess()
    {
        switch (currentType)
        {
            case ProductType.AVATAR:
                VKAnalytics.TrackFirst("first_buy_avatar");
                break;
            case ProductType.BORDER:
                VKAnalytics.TrackFirst("first_buy_border");
                break;
            case ProductType.STICKER:
                VKAnalytics.TrackFirst("first_buy_sticker");
                break;
        }

        uiItemSelected.LoadBuyed();
    }
}
