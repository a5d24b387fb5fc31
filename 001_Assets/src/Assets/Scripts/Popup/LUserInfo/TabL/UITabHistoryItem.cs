/*
 * Draws one match-history row: game type icon, match id, time, bet, both players, result colours,
 * and the gold and elo change. Tapping the row requests that match's details by vanid.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UITabHistoryItem : MonoBehaviour
{
    public UIPlayerInfo uiPlayer1;
    public UIPlayerInfo uiPlayer2;
    [Space(20)]
    public Image imgBackground;
    public Image imgResult;
    [Space(20)]
    public List<GameObject> goGameTypes;
    [Space(20)]
    public TMP_Text txtId;
    public TMP_Text txtTime;
    public TMP_Text txtEloPlayer1Add;
    public TMP_Text txtEloPlayer2Add;
    public TMP_Text txtGoldAdd;
    public VKTextValueChange txtBet;

    private DListGameLogItem dItem;
    public void LoadItem(DListGameLogItem data, Color[] cBgs, Color[] cTxts, Sprite[] sprResults)
    {
        dItem = data;
        goGameTypes.ForEach((a) =>
        {
            a.SetActive(false);
        });
        // play_type is parsed as an integer; goGameTypes[0] marks CO_NGUA and index 1 every other
        // type.
        GamePlayType playtype = (GamePlayType)int.Parse(data.play_type);
        goGameTypes[(playtype == GamePlayType.CO_NGUA ? 0 : 1)].SetActive(true);
        txtId.text = "#" + data.vanid;
        txtTime.text = data.datetime;
        txtBet.SetNumber(int.Parse(data.roombet));
        // When the viewer is payer2 the players are swapped, so the viewer is always drawn on
        // uiPlayer1.
        if (dItem.payer2.userid.Equals(DatabaseManager._user.userid))
        {
            uiPlayer2.LoadUserInfo(
                dItem.payer1.displayName,
                dItem.payer1.endtMoney,
                playtype == GamePlayType.CO_NGUA ? dItem.payer1.elo : -1,
                playtype == GamePlayType.CO_UP ? dItem.payer1.elo : -1,
                dItem.payer1.avatar,
                dItem.payer1.border, dItem.payer1.IsVip());

            uiPlayer1.LoadUserInfo(
            dItem.payer2.displayName,
            dItem.payer2.endtMoney,
            playtype == GamePlayType.CO_NGUA ? dItem.payer2.elo : -1,
            playtype == GamePlayType.CO_UP ? dItem.payer2.elo : -1,
            dItem.payer2.avatar,
            dItem.payer2.border, dItem.payer2.IsVip());
        }
        else
        {
            // Each player's elo goes into the slot for the match type, CO_NGUA or CO_UP, and the
            // other slot gets -1.
            uiPlayer1.LoadUserInfo(
                dItem.payer1.displayName,
                dItem.payer1.endtMoney,
                playtype == GamePlayType.CO_NGUA ? dItem.payer1.elo : -1,
                playtype == GamePlayType.CO_UP ? dItem.payer1.elo : -1,
                dItem.payer1.avatar,
                dItem.payer1.border, dItem.payer1.IsVip());

            uiPlayer2.LoadUserInfo(
            dItem.payer2.displayName,
            dItem.payer2.endtMoney,
            playtype == GamePlayType.CO_NGUA ? dItem.payer2.elo : -1,
            playtype == GamePlayType.CO_UP ? dItem.payer2.elo : -1,
            dItem.payer2.avatar,
            dItem.payer2.border, dItem.payer2.IsVip());
        }

        // Result index picks colour and sprite: 1 for a loss, 2 for a draw, 0 otherwise. cBgs,
        // cTxts and sprResults each need at least three entries.
        int index = 0;
        if (data.IsLose())
        {
            index = 1;
        }
        else if (data.IsDraw())
        {
            index = 2;
        }
        Color cTxt = cTxts[index];
        imgBackground.color = cBgs[index];
        imgResult.sprite = sprResults[index];
        imgResult.color = cTxt;
        txtGoldAdd.color = cTxt;
        txtEloPlayer1Add.color = cTxt;

        double money = double.Parse(data.addmoney);
        int elo = int.Parse(data.add_elo);
        // Positive values get a plus sign and zero shows nothing: add_elo 12 shows "+12", -8 shows
        // "-8", and 0 leaves the text empty. Gold works the same way.
        txtEloPlayer1Add.text = (elo > 0 ? "+" : "") + (elo.ToString());
        txtGoldAdd.text = (money > 0 ? "+" : "") + VKCommon.ConvertStringMoney(money);
        if (elo == 0)
        {
            txtEloPlayer1Add.text = "";
        }
        if (money == 0)
        {
            txtGoldAdd.text = "";
        }
        gameObject.SetActive(true);
    }

    public void BtItemClickListener()
    {
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetHistoryInfoRequest(dItem.vanid);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }
}
