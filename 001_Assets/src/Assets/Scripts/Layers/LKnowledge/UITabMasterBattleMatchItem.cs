/*
 * Shows one match-log row in the master's match scroll. As an IInfiniteScrollItem, it is filled
 * through UpdateItemData and hidden through Hide. A placeholder entry turns the row into a
 * load-more button by borrowing the tab's goTextMore. A real entry shows both players, the game
 * type, the bet, and a result colour with the elo and gold changes. A click either loads the next
 * page or requests the full log by vanid.
 */
using System.Collections.Generic;
using Scrmizu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

[RequireComponent(typeof(RectTransform))]
public class UITabMasterBattleMatchItem : MonoBehaviour, IInfiniteScrollItem
{
    public GameObject goContent;

    [Space(20)] public UIPlayerInfo uiPlayer1;
    public UIPlayerInfo uiPlayer2;

    [Space(20)] public Image imgBackground;
    public Image imgResult;

    [Space(20)] public List<GameObject> goGameTypes;

    [Space(20)] public TMP_Text txtId;
    public TMP_Text txtTime;
    public TMP_Text txtEloPlayer1Add;
    public TMP_Text txtEloPlayer2Add;
    public TMP_Text txtGoldAdd;
    public VKTextValueChange txtBet;

    private DListGameLogItem dLog;

    /// <summary>
    /// Holds the tab's shared goTextMore only while this row shows a placeholder. It is released on
    /// Hide or when a real match is loaded.
    /// </summary>
    private GameObject goBtReload;

    public void UpdateItemData(object data)
    {
        DListGameLogItem _dLog = (DListGameLogItem) data;

        // An active row that is already showing this same object skips the rebuild.
        if (gameObject.activeSelf && dLog != null)
        {
            if (ReferenceEquals(dLog, _dLog))
            {
                return;
            }
        }

        gameObject.SetActive(true);
        Loadlog(_dLog);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        HideBtReload();
    }

    private void HideBtReload()
    {
        if (goBtReload != null)
        {
            goBtReload.SetActive(false);
            goBtReload = null;
        }
    }

    private void Loadlog(DListGameLogItem dTemp)
    {
        dLog = dTemp;
        LKnowledge _knowledge = LKnowledge.Instance;
        if (dLog.IsNone())
        {
            // A placeholder row shows the borrowed load-more object instead of the match content.
            // Since only one such object exists, the last row to load a placeholder holds it.
            goBtReload = _knowledge.tabMasterBattle.goTextMore;
            goBtReload.transform.SetParent(transform);
            goBtReload.SetActive(true);
            goContent.SetActive(false);
            return;
        }

        HideBtReload();
        goContent.SetActive(true);

        goGameTypes.ForEach(a => { a.SetActive(false); });
        // play_type is parsed as an int. CO_NGUA shows the first type marker, and every other type
        // shows the second.
        GamePlayType gamePlayType = (GamePlayType) int.Parse(dLog.play_type);
        goGameTypes[(gamePlayType == GamePlayType.CO_NGUA) ? 0 : 1].SetActive(true);

        txtId.text = "#" + dLog.vanid;
        txtTime.text = dLog.datetime;
        txtBet.SetNumber(int.Parse(dLog.roombet));

        // When the current user is payer2, the players swap slots so the current user is drawn in
        // uiPlayer1. Each elo goes into the slot for the type that was played, and the other slot
        // gets -1.
        if (dLog.payer2.userid.Equals(DatabaseManager._user.userid))
        {
            uiPlayer2.LoadUserInfo(dLog.payer1.displayName, dLog.payer1.endtMoney,
                (gamePlayType == GamePlayType.CO_NGUA) ? dLog.payer1.elo : -1,
                (gamePlayType == GamePlayType.CO_UP) ? dLog.payer1.elo : -1,
                dLog.payer1.avatar, dLog.payer1.border, dLog.payer1.IsVip());

            uiPlayer1.LoadUserInfo(dLog.payer2.displayName, dLog.payer2.endtMoney,
                (gamePlayType == GamePlayType.CO_NGUA) ? dLog.payer2.elo : -1,
                (gamePlayType == GamePlayType.CO_UP) ? dLog.payer2.elo : -1,
                dLog.payer2.avatar, dLog.payer2.border, dLog.payer2.IsVip());
        }
        else
        {
            uiPlayer1.LoadUserInfo(dLog.payer1.displayName, dLog.payer1.endtMoney,
                (gamePlayType == GamePlayType.CO_NGUA) ? dLog.payer1.elo : -1,
                (gamePlayType == GamePlayType.CO_UP) ? dLog.payer1.elo : -1,
                dLog.payer1.avatar, dLog.payer1.border, dLog.payer1.IsVip());

            uiPlayer2.LoadUserInfo(dLog.payer2.displayName, dLog.payer2.endtMoney,
                (gamePlayType == GamePlayType.CO_NGUA) ? dLog.payer2.elo : -1,
                (gamePlayType == GamePlayType.CO_UP) ? dLog.payer2.elo : -1,
                dLog.payer2.avatar, dLog.payer2.border, dLog.payer2.IsVip());
        }

        // The result index is 0 unless IsLose gives 1 or IsDraw gives 2. It selects from the tab's
        // cTexts, cBackgrounds and sprResults.
        int indx = 0;
        if (dLog.IsLose())
        {
            indx = 1;
        }
        else if (dLog.IsDraw())
        {
            indx = 2;
        }

        Color colorText = _knowledge.tabMasterBattle.cTexts[indx];
        imgBackground.color = _knowledge.tabMasterBattle.cBackgrounds[indx];
        imgResult.sprite = _knowledge.tabMasterBattle.sprResults[indx];
        imgResult.color = colorText;
        txtGoldAdd.color = colorText;
        txtEloPlayer1Add.color = colorText;

        double moneyAdd = double.Parse(dLog.addmoney);
        int eloAdd = int.Parse(dLog.add_elo);
        // Positive changes get a plus sign and negative ones keep their minus. An add_elo of "12"
        // shows "+12" and "-8" shows "-8", while zero is blanked just below.
        txtEloPlayer1Add.text = (eloAdd > 0 ? "+" : "") + eloAdd;
        txtGoldAdd.text = (moneyAdd > 0 ? "+" : "") + VKCommon.ConvertStringMoney(moneyAdd, ",");

        if (eloAdd == 0) txtEloPlayer1Add.text = "";
        if (moneyAdd == 0) txtGoldAdd.text = "";
    }

    public void BtItemClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Clicking a placeholder fetches the next page instead of a match log.
        if (dLog.IsNone())
        {
            LKnowledge.Instance.tabMasterBattle.LoadMoreMatch();
            return;
        }

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendBestMatchLog(dLog.vanid);
    }
}
