/*
 * Lets a clan buy its next table, priced from the clan config's tablePrices list and indexed by
 * the clan's current max_table. Init must run before the buy button is used: it reads the player's
 * clan card count, picks a price in either cards or gold, and switches the popup to a max state
 * when no further table exists. BtBuyClickListener checks funds locally before sending the
 * request. The clanBuyTable response updates gold or cards, reloads clan info on the clan tab and
 * calls Init again with the returned info, so the popup moves on to the following table.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LClanBuyTable : VKLayer
{
    [Header("===========================================================")]
    [Space(20)] public Image imgClanCard;

    [Space(20)] public TextMeshProUGUI txtCard;
    public TextMeshProUGUI txtGold;
    public TextMeshProUGUI txtBuyMore;

    [Space(20)] public GameObject goCard;
    public GameObject goGold;
    public GameObject goMax;
    public GameObject goBtBuy;
    public GameObject goBtCancel;
    public GameObject goBtCancel2;

    private SClanConfig sClanConfig;
    private DClanInfo dClanInfo;
    private TabClanMain tabClanMain;
    
    /// <summary>
    /// Index into tablePrices of the next table to buy, taken straight from max_table.
    /// </summary>
    private int currentTable;
    private int currentCard;
    /// <summary>
    /// When Init picks a price, one of cardPrice and goldPrice is set to 0 and the other carries
    /// the price.
    /// </summary>
    private int cardPrice;
    private int goldPrice;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);

        // The card icon is refreshed on every show.
        imgClanCard.sprite = AssetManager.Instance.GetOtherById("clancard");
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

        // Removes the listener added in ShowLayer, so responses are ignored once the popup is
        // hidden.
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    #region BUTTON LISTENER
    public void BtCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        Close();
    }

    public void BtBuyClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Check buy
        if (goldPrice > DatabaseManager._user.gold_money)
        {
            // Gold is checked before cards, and the currency a table is not priced in was set to 0
            // by Init, so only that table's own currency can fail here. Both popups close this
            // layer and open the shop tab on confirm.
            LPopup.OpenPopup("NOTIFICATION", "1_CLAN/CL_GOLD_NOTENOUGH", "PURCHASE_NOW", "SKIP",
                (isOk) =>
                {
                    if (isOk)
                    {
                        Close();
                        MenuBarController.Instance.OpenTabShop();
                    }
                }, false);
            return;
        }

        if (cardPrice > currentCard)
        {
            LPopup.OpenPopup("NOTIFICATION", "1_CLAN/CL_CARD_NOT_ENOUGHT", "BUY_MORE", "SKIP",
                (isOk) =>
                {
                    if (isOk)
                    {
                        Close();
                        MenuBarController.Instance.OpenTabShop();
                    }
                }, false);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        // Sends the index of the table being bought, not the price; the server reply carries the
        // new balances.
        GameWebService.SendClanBuyTable(dClanInfo.clan_id, currentTable);
    }
    #endregion

    #region WEBSERVICE RESPONSE
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;

        switch (code)
        {
            case "clanBuyTable":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // Balances are updated only for fields the reply includes; for cards, the
                    // stored count is lowered by the cardPrice charged rather than set from
                    // number_card.
                    var finish = LitJson.JsonMapper.ToObject<FClanTable>(data);

                    // update
                    if (finish.money != null)
                    {
                        DatabaseManager.Instance.UpdateUserGold(long.Parse(finish.money));
                    }

                    if (finish.number_card != null)
                    {
                        DatabaseManager.Instance.AddUserItem(ProductType.CARD, "clancard", -cardPrice);
                    }

                    tabClanMain._tabClan.ReloadClanInfo(finish.clan_info, true);
                    LPopup.OpenPopup("SUCCESS", "1_CLAN/A_BUY_TABLE_SUCCESS", true);
                    // Running Init again with the returned clan info recomputes currentCard and
                    // moves the popup to the next table or to the max state.
                    Init(finish.clan_info, tabClanMain);
                }
                break;
        }
    }
    #endregion

    #region DATA ACTION
    public void Init(DClanInfo dClanInfo, TabClanMain tabClanMain)
    {
        sClanConfig = DatabaseManager._clanConfig;
        this.dClanInfo = dClanInfo;
        this.tabClanMain = tabClanMain;

        // Current card.
        currentCard = 0;
        // Without a bag entry the player is treated as holding 0 cards.
        DBagItem dBagItem = DatabaseManager.Instance.GetBagItemContain(ProductType.CARD, "clancard");
        if (dBagItem != null)
        {
            currentCard = dBagItem.GetNumber();
        }

        // Current table.
        currentTable = -1;
        // int.TryParse sets currentTable to 0 when max_table does not parse, overriding the -1
        // above, so an unreadable value prices the first table.
        int.TryParse(dClanInfo.max_table, out currentTable);

        // An out-of-range index means no further table can be bought, so only the max view and its
        // close button remain.
        if (currentTable < 0 || currentTable >= sClanConfig.tablePrices.Count)
        {
            SettingUI(true);
            return;
        }
        // SettingUI hides both price groups; the branch below turns one of them back on.
        SettingUI(false);

        // Text.
        txtBuyMore.text = string.Format(VKLanguage.GetI2LanguageTranslation("1_CLAN/CL_BUY_TABLE_DESC"), currentTable + 1);

        // Price.
        if (sClanConfig.tablePrices[currentTable] < 10000)
        {
            // Prices below 10000 are counted in clan cards and larger ones in gold; for example,
            // 300 costs 300 cards and 50000 costs 50000 gold.
            goldPrice = 0;
            cardPrice = sClanConfig.tablePrices[currentTable];

            txtCard.text = cardPrice.ToString();
            goCard.SetActive(true);
        }
        else
        {
            goldPrice = sClanConfig.tablePrices[currentTable];
            cardPrice = 0;

            txtGold.text = VKCommon.ConvertStringMoney(goldPrice);
            goGold.SetActive(true);
        }
    }
    private void SettingUI(bool isMax)
    {
        // isMax swaps the buy and cancel buttons for the single goBtCancel2 and shows goMax in
        // place of the description.
        txtBuyMore.gameObject.SetActive(!isMax);
        goCard.SetActive(false);
        goGold.SetActive(false);
        goMax.SetActive(isMax);
        goBtBuy.SetActive(!isMax);
        goBtCancel.SetActive(!isMax);
        goBtCancel2.SetActive(isMax);
    }
    #endregion
}
