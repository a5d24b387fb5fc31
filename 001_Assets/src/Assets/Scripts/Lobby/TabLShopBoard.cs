/*
 * Shows the board section of the shop: a scrollable list of board items built from the stored shop
 * data, a large preview of the selected board, and one row per rental duration with its price.
 * LoadData reuses existing item views and creates more only when the list grows. Selecting an item
 * fills the preview and duration rows, and each row's buy button starts a purchase through LShop's
 * confirm popup. LShop opens and closes this tab and calls BuySuccess after a board purchase
 * succeeds.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;

public class TabLShopBoard : MonoBehaviour
{
    #region Variables

    [Space(20)]
    [Header("===========================================================")]
    public GameObject goBoardPrefab;
    public GameObject goBoardContent;
    [Space(20)]
    public Image imgBoard;
    [Space(20)]
    public List<GameObject> goDays;
    public List<Text> txtDays;
    public List<Text> txtDayPrices;

    public TMP_Text txtName;
    [Space(20)]
    public LShop lShop;

    [HideInInspector]
    public List<UITabShopBoardItem> uiItems;
    [HideInInspector]
    public UITabShopBoardItem uiItemSelected;

    #endregion

    #region Actions

    #endregion

    #region Buttons

    public void BtBuyClickListener(int index)
    {
        // The index picks a matching price and duration from the selected item. An empty callback
        // is still passed, because OpenPopupConfirm sends the purchase only when a callback is
        // given.
        LShop.OpenPopupConfirm(uiItemSelected.dItem, uiItemSelected.prices[index], uiItemSelected.times[index], (isOk) =>
        {
        });
    }

    #endregion

    #region Normal

    #region functions

    public void Init()
    {
        this.ClearUI();
        this.LoadData();
        // Selects the first item view, so uiItems must hold at least one entry after LoadData.
        this.SelectItem(uiItems[0]);

        this.gameObject.SetActive(true);
    }

    public void LoadData()
    {
        // Views are pooled. All are hidden first, then the first dItems.Count are refilled; with 3
        // views and 5 boards, 2 new views are created, and with 5 views and 3 boards the last 2
        // stay hidden.
        this.uiItems.ForEach(a =>
        {
            a.gameObject.SetActive(false);
        });

        List<DShopItem> dItems = DatabaseManager.Instance.GetShopItemsByType((int)ProductType.BOARD);
        for (int i = 0; i < dItems.Count; i++)
        {
            UITabShopBoardItem uiItem = null;
            if (i < uiItems.Count)
            {
                uiItem = uiItems[i];
            }
            else
            {
                uiItem = VKCommon.CreateGameObject<UITabShopBoardItem>(this.goBoardPrefab, this.goBoardContent);
                uiItems.Add(uiItem);
            }
            uiItem.LoadItem(dItems[i], this);
        }
    }

    public void SelectItem(UITabShopBoardItem uiItem)
    {
        // The previous selection becomes clickable again and the new one is made non-interactable,
        // so at most one item is disabled at a time.
        if (uiItemSelected != null)
        {
            uiItemSelected.btItem.interactable = true;
        }
        uiItem.btItem.interactable = false;

        VKAudioController.Instance.PlaySound("buttonclick_1");
        this.uiItemSelected = uiItem;
        this.txtName.text = VKLanguage.GetI2LanguageTranslation("5_Shops/BOARD_" + uiItem.dItem.img_id.ToUpper(), uiItem.dItem.produc_name);
        this.imgBoard.sprite = AssetManager.Instance.GetBoardById(uiItem.dItem.img_id);
        this.goDays.ForEach(a =>
        {
            a.SetActive(false);
        });
        // Duration rows are shown only when the item is not already bought for good, so an owned
        // board shows no buy options.
        if (!this.uiItemSelected.goBuyed.activeSelf)
        {
            for (int i = 0; i < uiItem.times.Count; i++)
            {
                this.goDays[i].SetActive(true);
                string strTime = uiItem.times[i] + " " + VKLanguage.GetI2LanguageTranslation("DAYS").ToLower();
                // A duration of zero or less is shown as permanent instead of a day count.
                if (uiItem.times[i] <= 0)
                {
                    strTime = VKLanguage.GetI2LanguageTranslation("PERMANENT");
                }
                this.txtDays[i].text = strTime;
                this.txtDayPrices[i].text = VKCommon.ConvertStringMoney(uiItem.prices[i]);
            }
        }
    }

    public void ClearUI()
    {
        this.uiItems.ForEach(a =>
        {
            a.gameObject.SetActive(false);
        });
        this.goDays.ForEach(a =>
        {
            a.SetActive(false);
        });
    }

    public void Close()
    {
        // Hidden first, so LShop's activeSelf checks see the tab as closed; the pooled views are
        // kept for reuse.
        this.gameObject.SetActive(false);
        this.ClearUI();
    }

    public void BuySuccess()
    {
        VKAnalytics.TrackFirst("first_buy_board");
        // Rechecks ownership of the selected board so its bought badge updates.
        this.uiItemSelected.LoadBuyed();
    }
    #endregion

    #endregion
}
