/*
 * Fills one log row of a tournament match: its number, which side moved first, and win, draw or
 * loss marks for both players. Clicking the row requests that game's history by vanid.
 */
using UnityEngine.UI;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using TMPro;

public class UITabMatchInfoItem : MonoBehaviour
{
    public TMP_Text txtMatch;
    public TMP_Text txtId;

    [Space(20)]
    public Image[] imgTicks;
    public Image[] imgChess;

    private DTournamentLogItem dLog;
    
    #region Public Functions

    public void LoadItem(DTournamentLogItem data, Sprite[] sprTicks, Color[] cTicks, int index)
    {
        dLog = data;

        // Index 0 is labelled as match 1.
        txtMatch.text = VKLanguage.GetI2LanguageTranslation("MATCH_SUB2").ToUpper() + " " + (index + 1).ToString();
        // When payer1 has first_turn 1, the first chess image sits at x -200 and the second at
        // 200; otherwise they swap. The y position is kept.
        imgChess[0].transform.localPosition = new Vector3(data.payer1.first_turn == 1 ? -200 : 200, imgChess[0].transform.localPosition.y, 0);
        imgChess[1].transform.localPosition = new Vector3(data.payer1.first_turn == 1 ? 200 : -200, imgChess[1].transform.localPosition.y, 0);
        
        // Draw is checked before win and gives both sides entry 2, so sprTicks and cTicks need at
        // least three entries. Otherwise entry 0 goes to the winner and entry 1 to the loser.
        if (data.payer1.draw == 1)
        {
            imgTicks[0].sprite = sprTicks[2];
            imgTicks[1].sprite = sprTicks[2];
            imgTicks[0].color = cTicks[2];
            imgTicks[1].color = cTicks[2];
        }
        else
        if (data.payer1.win == 1)
        {
            imgTicks[0].sprite = sprTicks[0];
            imgTicks[1].sprite = sprTicks[1];
            imgTicks[0].color = cTicks[0];
            imgTicks[1].color = cTicks[1];
        }
        else
        {
            imgTicks[0].sprite = sprTicks[1];
            imgTicks[1].sprite = sprTicks[0];
            imgTicks[0].color = cTicks[1];
            imgTicks[1].color = cTicks[0];
        }  

        gameObject.SetActive(true);
    }

    #endregion

    #region UI Events

    public void ButtonItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetHistoryInfoRequest(dLog.vanid);
    }

    #endregion
}
