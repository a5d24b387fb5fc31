/*
 * Fills a read-only panel with a room's settings. There are two ways in: a live room detail or a
 * saved game log. Both Init overloads map their fields onto LoadInfo, which builds a game-type
 * label with an optional speed tag, formats the money and times, and shows either the over-time
 * row or the add-time row.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LEditScore : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]
    public Text txtRoomId;
    public Text txtRoomBet;
    public Text txtGameType;
    public Text txtGameTime;
    public Text txtTurnTime;
    public Text txtOverTime;
    public Text txtAddTime;

    [Space(20f)]
    public GameObject goOverTime;
    public GameObject goAddTime;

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

    #region EVENT

    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    #endregion

    #region OTHER

    public void Init(SfsRoomDetail roomData)
    {
        // The integer room id is turned into a string so it matches the string id that a log
        // provides.
        LoadInfo(roomData.roomId.ToString(), roomData.roomBet, roomData.isCoUp, roomData.gameTime, roomData.turnTime, roomData.addTime, roomData.overTime);
    }

    public void Init(DGameLog log)
    {
        // The log's addEndGameTime fills the overTime slot, so a positive value selects the
        // over-time row.
        LoadInfo(log.vanid, log.bet, log.isCoUp, log.gameTime, log.turnTime, log.addTime, log.addEndGameTime);
    }

    private void LoadInfo(string roomId, int roomBet, bool isCoUp, int gameTime, int turnTime, int addTime, int overTime)
    {
        // isCoUp picks the CHESS_DOWN key, and otherwise CHESS_UP is used.
        string gameType = VKLanguage.GetI2LanguageTranslation(isCoUp ? "CHESS_DOWN" : "CHESS_UP");
        // The speed tags are tested in order and the first match wins. For example, turnTime 30
        // and gameTime 600 gives FAST because 30 is under 120; turnTime 120 and gameTime 900 gives
        // SLOW; turnTime 120 and gameTime 600 gives no tag.
        if(turnTime <= 10 || gameTime <= 120)
        {
            gameType += " [" + VKLanguage.GetI2LanguageTranslation("SUPER_FAST") + "]";
        }
        else if(turnTime < 120 || gameTime <= 300)
        {
            gameType += " [" + VKLanguage.GetI2LanguageTranslation("FAST") + "]";
        }
        else if(gameTime >= 900)
        {
            gameType += " [" + VKLanguage.GetI2LanguageTranslation("SLOW") + "]";
        }
        
        txtRoomId.text = roomId + "";
        txtRoomBet.text = VKCommon.ConvertStringMoney(roomBet);
        txtGameType.text = gameType;
        txtGameTime.text = VKCommon.ConvertIntegerToTimeString(gameTime);
        txtTurnTime.text = VKCommon.ConvertIntegerToTimeString(turnTime);
        // Only one of the two rows is visible. A positive overTime hides the add-time row even
        // when addTime is set.
        if(overTime > 0)
        {
            goOverTime.SetActive(true);
            goAddTime.SetActive(false);

            // Only the over-time value passes the extra true flag to the time formatter.
            txtOverTime.text = VKCommon.ConvertIntegerToTimeString(overTime, true);
        }
        else
        {
            goOverTime.SetActive(false);
            goAddTime.SetActive(true);

            txtAddTime.text = VKCommon.ConvertIntegerToTimeString(addTime);
        }
    }

    #endregion
}
