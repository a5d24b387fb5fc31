/*
 * Read-only popup of room settings that can be filled from a live room, a game log entry or a clan
 * room config. Each Init overload maps its source onto LoadInfo, passing a bet of -1 where no bet
 * applies. LoadInfo uses the sign of that bet to show either the bet row or the password row.
 */
using UnityEngine;
using UnityEngine.UI;

using VKSdk;
using VKSdk.UI;

public class LRoomDetailOnly : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public Text txtRoomId;
    public Text txtRoomBet;
    public Text txtPassword;
    public Text txtFormula;
    public Text txtGameType;
    public Text txtGameTime;
    public Text txtTurnTime;
    public Text txtOverTime;
    public Text txtAddTime;

    [Space(20f)]
    public GameObject goOverTime;
    public GameObject goAddTime;
    public GameObject goRoomBet;
    public GameObject goPassword;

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

    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void Init(SfsRoomDetail roomData)
    {
        // Same room id priority as LRoomDetail.ShowInfo, minus the editing case: show match or
        // tournament, then clan, then non-CoUp rank match, then roomId.
        string strRoomId = "";
        if (roomData.isShowMatch || roomData.isTournament)
        {
            strRoomId = roomData.roomId.ToString();
        }
        else if (roomData.isClan)
        {
            strRoomId = roomData.clanRoomId.ToString();
        }
        else if (roomData.isRankMatch && !roomData.isCoUp)
        {
            strRoomId = "88888";
        }
        else
        {
            strRoomId = roomData.roomId.ToString();
        }

        // Clan rooms pass -1 as the bet, so the password row shows instead of the bet row.
        LoadInfo(strRoomId, roomData.isClan ? -1 : roomData.roomBet, !string.IsNullOrEmpty(roomData.roomPass), roomData.isCoUp, roomData.gameTime, roomData.turnTime, roomData.addTime, roomData.overTime, ThisGameManager.GetFormula(roomData));
    }

    public void Init(DGameLog log)
    {
        // A log entry always reports no password, and vanid is shown as the room id.
        LoadInfo(log.vanid, log.bet, false, log.isCoUp, log.gameTime, log.turnTime, log.addTime, log.addEndGameTime, ThisGameManager.GetFormula(log));
    }

    public void Init(DClanRoomConfig config, int roomId)
    {
        LoadInfo(roomId.ToString(), -1, !string.IsNullOrEmpty(config.roomPass), config.isCoUp, config.gameTime, config.turnTime, config.addTime, config.addEndGameTime, ThisGameManager.GetFormula(config));
    }

    private void LoadInfo(string roomId, int roomBet, bool isPass, bool isCoUp, int gameTime, int turnTime, int addTime, int overTime, string formula)
    {
        // Same speed tag rules as LRoomDetail.ShowInfo: the first matching branch wins, and times
        // between the bands get no tag.
        string strGameType = VKLanguage.GetI2LanguageTranslation(isCoUp ? "CHESS_DOWN" : "CHESS_UP");
        if (turnTime <= 10 || gameTime <= 120)
        {
            strGameType = strGameType + " [" + VKLanguage.GetI2LanguageTranslation("SUPER_FAST") + "]";
        }
        else if (turnTime < 120 || gameTime <= 300)
        {
            strGameType = strGameType + " [" + VKLanguage.GetI2LanguageTranslation("FAST") + "]";
        }
        else if (gameTime >= 900)
        {
            strGameType = strGameType + " [" + VKLanguage.GetI2LanguageTranslation("SLOW") + "]";
        }

        txtRoomId.text = roomId;
        txtRoomBet.text = VKCommon.ConvertStringMoney(roomBet, ",");
        txtFormula.text = formula;

        txtGameType.text = strGameType;
        txtGameTime.text = VKCommon.ConvertIntegerToTimeString(gameTime, false);
        txtTurnTime.text = VKCommon.ConvertIntegerToTimeString(turnTime, false);

        txtPassword.text = VKLanguage.GetI2LanguageTranslation(isPass ? "YES" : "NO");

        // Bet and password rows are exclusive, chosen by the bet's sign; a bet of 0 still shows
        // the bet row.
        goRoomBet.SetActive(roomBet >= 0);
        goPassword.SetActive(roomBet < 0);

        // A positive over time shows its row; otherwise the add time row is shown.
        if (overTime > 0)
        {
            goOverTime.SetActive(true);
            goAddTime.SetActive(false);
            txtOverTime.text = VKCommon.ConvertIntegerToTimeString(overTime, true);
        }
        else
        {
            goOverTime.SetActive(false);
            goAddTime.SetActive(true);
            txtAddTime.text = VKCommon.ConvertIntegerToTimeString(addTime, false);
        }
    }
}
