/*
 * Room detail popup with three tabbed panels: room info, room log and an edit form. Init stores
 * the room data and opens the info panel, whose drawing also records both players' scores. The
 * edit panel copies those scores and loads the clan room config on first use; the save button
 * later indexes that config. The log panel reuses a cached log list if there is one; otherwise it
 * clears the scroll and asks the server, and LoadLog is the public entry that fills the list.
 * Scroll callbacks are hooked in ShowLayer and unhooked in HideLayer, which also drops the cached
 * logs so the next opening fetches again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;

public class LRoomDetail : VKLayer
{
    [Space(20f)]
    [Header("===========================================================")]

    public RectTransform rectBackground;

    [Space(20f)]
    public GameObject goRoomInfo;
    public GameObject goRoomLog;
    public GameObject goRoomEdit;

    [Space(20f)]
    public Button btInfo;
    public Button btLog;
    public Button btEdit;
    public Button btBoard;

    [Space(40f)]
    [Header("ROOM INFO")]
    public UIPlayerInfo uiPlayerInfo1;
    public UIPlayerInfo uiPlayerInfo2;

    [Space(20f)]
    public GameObject goEloPlayer1;
    public GameObject goEloPlayer2;
    [Space(20f)]
    public TMP_Text txtScore;

    [Space(20f)]
    public Text txtRoomId;
    public Text txtRoomBet;
    public Text txtFormula;
    public Text txtGameType;
    public Text txtGameTime;
    public Text txtTurnTime;
    public Text txtOverTime;
    public Text txtAddTime;

    [Space(20f)]
    public GameObject goOverTime;
    public GameObject goAddTime;

    [Space(20f)]
    public GameObject goEffectCheck;
    public GameObject goSoundCheck;
    public GameObject goMusicCheck;

    [Space(40f)]
    [Header("ROOM LOG")]
    public VKInfiniteScroll vkScrollLog;

    public GameObject goLogEmpty;

    [Space(40f)]
    [Header("ROOM EDIT")]
    public VKButtonSlide vkTabSlide;

    [Space(20f)]
    public Dropdown dropGameTime;
    public Dropdown dropTurnTime;
    public Dropdown dropOverTime;
    public Dropdown dropAddTime;

    [Space(20f)]
    public GameObject goDropOverTime;
    public GameObject goDropAddTime;

    [Space(20f)]
    public InputField inpEditScore;

    [Space(20f)]
    public Button btEditCoNgua;
    public Button btEditCoUp;

    /// <summary>
    /// Room data from Init or ReloadRoomDetail, which every panel reads when it is drawn.
    /// </summary>
    private SfsRoomDetail roomData;
    /// <summary>
    /// Null until ShowEdit loads the clan config; BtEditRoomClickListener indexes its lists with
    /// the dropdown values, so it relies on ShowEdit having run first.
    /// </summary>
    private SCreateRoomConfig config;

    /// <summary>
    /// Scores as last drawn by ShowInfo. They are the baseline the edit field reverts to, and they
    /// decide whether saving resends the stored counts.
    /// </summary>
    private float score1 = 0;
    private float score2 = 0;

    /// <summary>
    /// Scores parsed from the edit field; they equal score1/score2 until OnScoreEndEdit accepts a
    /// new pair.
    /// </summary>
    private float scoreEdit1 = 0;
    private float scoreEdit2 = 0;

    /// <summary>
    /// Cached log list; null means no list has been received since the layer was last hidden.
    /// </summary>
    private SfsListLog logs = null;

    private Dictionary<string, string> dictLogActions;

    public override void StartLayer()
    {
        base.StartLayer();

        // Maps log action names to translated, colour-tagged text; each log entry receives this
        // map when its row is filled.
        dictLogActions = new Dictionary<string, string>();
        dictLogActions.Add("Enter", VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("LOG_ENTER_ROOM"), VKCommon.HEX_GREEN_LIGHT));
        dictLogActions.Add("Exit", VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("LOG_EXIT_ROOM"), VKCommon.HEX_RED_LIGHT));
        dictLogActions.Add("Win", VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("LOG_WIN"), VKCommon.HEX_GREEN_LIGHT));
        dictLogActions.Add("Lose", VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("LOG_LOSE"), VKCommon.HEX_RED_LIGHT));
        dictLogActions.Add("Start", VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("LOG_START"), VKCommon.HEX_BLUE_LIGHT));
        dictLogActions.Add("Ready", VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("LOG_READY"), VKCommon.HEX_YELLOW_LIGHT));
    }

    public override void ShowLayer()
    {
        base.ShowLayer();

        // Added here and removed in HideLayer, so repeated show and hide cycles never stack
        // duplicate handlers.
        vkScrollLog.OnFill += OnLogFillItem;
        vkScrollLog.OnHeight += OnLogHeightItem;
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

        // Clearing the cache makes the next ShowLog request fresh logs.
        logs = null;

        vkScrollLog.OnFill -= OnLogFillItem;
        vkScrollLog.OnHeight -= OnLogHeightItem;

        vkScrollLog.RecycleAll();
    }

    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtInfoClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        ShowInfo();
        LoadButton();
    }

    public void BtLogClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        ShowLog();
        LoadButton();
    }

    public void BtEditClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        ShowEdit();
        LoadButton();
    }

    public void BtBoardClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_FEATURE_DEVELOPING", VKNotifyController.TypeNotify.Normal);
    }

    public void BtEffectClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        // Flips the stored flag, then reads it back, so the tick matches what was saved; the tick
        // is on when effectAttackOff is false.
        DatabaseManager.Instance.UpdateEffectAttackOff(!DatabaseManager._setting.effectAttackOff);
        goEffectCheck.SetActive(!DatabaseManager._setting.effectAttackOff);
    }

    public void BtSoundClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        DatabaseManager.Instance.UpdateSoundOn(!DatabaseManager._setting.soundOn);
        goSoundCheck.SetActive(DatabaseManager._setting.soundOn);
    }

    public void BtMusicClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        DatabaseManager.Instance.UpdateMusicOn(!DatabaseManager._setting.musicOn);
        goMusicCheck.SetActive(DatabaseManager._setting.musicOn);

        // Music starts or stops to match the new setting.
        if (DatabaseManager._setting.musicOn)
        {
            VKAudioController.Instance.StartMusic();
        }
        else
        {
            VKAudioController.Instance.StopMusic(null);
        }
    }

    public void BtEditRoomClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        // The selected game type's button is the non-interactable one (see
        // BtEditGameTypeClickListener), so CoUp is chosen when its button is disabled.
        bool isCoUp = !btEditCoUp.interactable;
        int gameTime = config.gameTimes[dropGameTime.value];
        int turnTime = config.turnTimes[dropTurnTime.value];

        int addTime = 0;
        int overTime = 0;
        // Tab 0 is the over time mode and tab 1 the add time mode; the value for the other mode is
        // sent as 0.
        if (vkTabSlide.currentIndex == 0)
        {
            addTime = 0;
            overTime = config.overTimes[dropOverTime.value];
        }
        else
        {
            addTime = config.addTimes[dropAddTime.value];
            overTime = 0;
        }
        
        int p1_win = 0;
        int p1_lose = 0;
        int p1_draw = 0;
        int p2_win = 0;
        int p2_lose = 0;
        int p2_draw = 0;


        // If the scores were not edited, the stored win, lose and draw counts are resent
        // unchanged, with zeros for an empty seat.
        if (score1 == scoreEdit1 && score2 == scoreEdit2)
        {
            if (roomData.player1 != null)
            {
                p1_win = roomData.player1.win;
                p1_lose = roomData.player1.lose;
                p1_draw = roomData.player1.draw;
            }

            if (roomData.player2 != null)
            {
                p2_win = roomData.player2.win;
                p2_lose = roomData.player2.lose;
                p2_draw = roomData.player2.draw;
            }

        }
        else
        {
            // An edited score is split into wins and a draw: a fractional part sets draw to 1, the
            // floor becomes wins, and each side's losses are the other side's wins. Example: 2.5 -
            // 1.5 gives player1 win 2, draw 1, lose 1 and player2 win 1, draw 1, lose 2.
            if (scoreEdit1 % 1 > 0)
            {
                p1_draw = 1;
            }
            p1_win =(int) Mathf.Floor(scoreEdit1);

            if (scoreEdit2 % 1 > 0)
            {
                p2_draw = 1;
            }
            p2_win = (int)Mathf.Floor(scoreEdit2);

           p1_lose = p2_win;
           p2_lose =  p1_win;

        }

        // The settings are nested under the roomDetails key, and the over time value is sent as
        // addEndGameTime.
        Sfs2X.Entities.Data.SFSObject param = new Sfs2X.Entities.Data.SFSObject();
        Sfs2X.Entities.Data.SFSObject roomDetail = new Sfs2X.Entities.Data.SFSObject();

        roomDetail.PutBool("isCoUp", isCoUp);
        roomDetail.PutInt("gameTime", gameTime);
        roomDetail.PutInt("turnTime", turnTime);
        roomDetail.PutInt("addTime", addTime);
        roomDetail.PutInt("addEndGameTime", overTime);

        roomDetail.PutInt("player1_win", p1_win);
        roomDetail.PutInt("player1_lose", p1_lose);
        roomDetail.PutInt("player1_draw", p1_draw);

        roomDetail.PutInt("player2_win", p2_win);
        roomDetail.PutInt("player2_lose", p2_lose);
        roomDetail.PutInt("player2_draw", p2_draw);

        param.PutSFSObject("roomDetails", roomDetail);
        VKLayerController.Instance.ShowLoading();
        SfsChessManager.Instance.SendAdminChangeGameConfig(param);
    }

    /// <summary>
    /// Acts as a radio pair: the clicked button is disabled to mark it as selected and the other is
    /// re-enabled, so exactly one of the two is non-interactable.
    /// </summary>
    public void BtEditGameTypeClickListener(Button btSelected)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        btSelected.interactable = false;
        if (btSelected == btEditCoNgua)
        {
            btEditCoUp.interactable = true;
        }
        else
        {
            btEditCoNgua.interactable = true;
        }
    }

    /// <summary>
    /// allowEdit shows or hides both the edit and board buttons. It is applied before ShowInfo
    /// because ShowInfo checks the edit button's visibility to choose the room id.
    /// </summary>
    public void Init(SfsRoomDetail roomData, bool allowEdit)
    {
        this.roomData = roomData;
        btEdit.gameObject.SetActive(allowEdit);
        btBoard.gameObject.SetActive(allowEdit);

        ShowInfo();
        LoadButton();
    }

    /// <summary>
    /// Only replaces the stored data; panels already on screen keep their old values until ShowInfo
    /// or ShowEdit redraws them.
    /// </summary>
    public void ReloadRoomDetail(SfsRoomDetail roomData)
    {
       this.roomData = roomData;
    }

    /// <summary>
    /// Each tab button is disabled while its own panel is visible, so the active tab cannot be
    /// clicked again.
    /// </summary>
    private void LoadButton()
    {
        btInfo.interactable = !goRoomInfo.activeSelf;
        btLog.interactable = !goRoomLog.activeSelf;
        btEdit.interactable = !goRoomEdit.activeSelf;
    }

    private void ClearUI()
    {
        if (goRoomInfo.activeSelf)
        {
            goRoomInfo.SetActive(false);
        }

        if (goRoomLog.activeSelf)
        {
            goRoomLog.SetActive(false);
        }

        if (goRoomEdit.activeSelf)
        {
            goRoomEdit.SetActive(false);
        }
    }

    private void ShowInfo()
    {
        ClearUI();

        goRoomInfo.SetActive(true);
        // The info and log panels keep the background's bottom offset at 0; ShowEdit moves it down
        // by 80.
        rectBackground.offsetMin = new Vector2(rectBackground.offsetMin.x, 0);

        // Reset to 0 so that an empty seat shows 0 and passes 0 to the edit form.
        score1 = 0;
        score2 = 0;

        if (roomData.player1 != null)
        {
            goEloPlayer1.SetActive(true);

            score1 = roomData.player1.GetScore();

            // Only the Elo for the room's game type is passed; the other one is -1.
            uiPlayerInfo1.LoadUserInfo(roomData.player1.displayName, 0,
                                         roomData.isCoUp ? -1 : roomData.player1.eloCoNgua,
                                         roomData.isCoUp ? roomData.player1.eloCoUp : -1,
                                         roomData.player1.avatar, roomData.player1.border, roomData.player1.IsVip());
        }
        else
        {
            goEloPlayer1.SetActive(false);

            uiPlayerInfo1.LoadUserInfo("", 0, -1, -1, "none", "default", false);
        }

        if (roomData.player2 != null)
        {
            goEloPlayer2.SetActive(true);

            score2 = roomData.player2.GetScore();

            uiPlayerInfo2.LoadUserInfo(roomData.player2.displayName, 0,
                                          roomData.isCoUp ? -1 : roomData.player2.eloCoNgua,
                                          roomData.isCoUp ? roomData.player2.eloCoUp : -1,
                                         roomData.player2.avatar, roomData.player2.border, roomData.player2.IsVip());
        }
        else
        {
            goEloPlayer2.SetActive(false);

            uiPlayerInfo2.LoadUserInfo("", 0, -1, -1, "none", "default", false);
        }

        // The format 0.# keeps at most one decimal, e.g. 1.5 - 0 or 2 - 1.
        txtScore.text = score1.ToString("0.#") + "  -  " + score2.ToString("0.#");

        goEffectCheck.SetActive(!DatabaseManager._setting.effectAttackOff);
        goSoundCheck.SetActive(DatabaseManager._setting.soundOn);
        goMusicCheck.SetActive(DatabaseManager._setting.musicOn);

        string strGameType = VKLanguage.GetI2LanguageTranslation(roomData.isCoUp ? "CHESS_DOWN" : "CHESS_UP");
        // Speed tag checks run in order and the first match wins. Turn 60 with game 600 is FAST
        // because turn is under 120; turn 120 with game 600 gets no tag; turn 180 with game 900 is
        // SLOW.
        if (roomData.turnTime <= 10 || roomData.gameTime <= 120)
        {
            strGameType = strGameType + " [" + VKLanguage.GetI2LanguageTranslation("SUPER_FAST") + "]";
        }
        else if (roomData.turnTime < 120 || roomData.gameTime <= 300)
        {
            strGameType = strGameType + " [" + VKLanguage.GetI2LanguageTranslation("FAST") + "]";
        }
        else if (roomData.gameTime >= 900)
        {
            strGameType = strGameType + " [" + VKLanguage.GetI2LanguageTranslation("SLOW") + "]";
        }

        // Room id by priority: show matches, tournaments and rooms opened with editing allowed use
        // roomId; clan rooms use clanRoomId; rank matches that are not CoUp show a fixed number;
        // all other rooms use roomId.
        if(roomData.isShowMatch || roomData.isTournament)
        {
            txtRoomId.text = roomData.roomId.ToString();
        }
        else if(btEdit.gameObject.activeSelf)
        {
            txtRoomId.text = roomData.roomId.ToString();
        }
        else if(roomData.isClan)
        {
            txtRoomId.text = roomData.clanRoomId.ToString();
        }
        else if(roomData.isRankMatch && !roomData.isCoUp)
        {
            txtRoomId.text = "88888";
        }
        else
        {
            txtRoomId.text = roomData.roomId.ToString();
        }
        
        txtRoomBet.text = VKCommon.ConvertStringMoney(roomData.roomBet, ",");

        txtFormula.text = ThisGameManager.GetFormula(roomData);

        txtGameType.text = strGameType;
        txtGameTime.text = VKCommon.ConvertIntegerToTimeString(roomData.gameTime, false);
        txtTurnTime.text = VKCommon.ConvertIntegerToTimeString(roomData.turnTime, false);

        // Over time and add time are exclusive: a positive over time shows its row and hides add
        // time, otherwise the add time row is shown.
        if (roomData.overTime > 0)
        {
            goOverTime.SetActive(true);
            goAddTime.SetActive(false);
            txtOverTime.text = VKCommon.ConvertIntegerToTimeString(roomData.overTime, true);
        }
        else
        {
            goOverTime.SetActive(false);
            goAddTime.SetActive(true);
            txtAddTime.text = VKCommon.ConvertIntegerToTimeString(roomData.addTime, false);
        }
    }

    private void ShowLog()
    {
        ClearUI();

        goRoomLog.SetActive(true);
        rectBackground.offsetMin = new Vector2(rectBackground.offsetMin.x, 0);

        // Cached logs are redrawn directly; without them the scroll is emptied and a request is
        // sent.
        if (logs != null)
        {
            LoadLog(logs);
        }
        else
        {
            vkScrollLog.RecycleAll();
            SfsChessManager.Instance.SendGetRoomLog();
        }
    }

    /// <summary>
    /// Stores the list even when it is null or empty, then either sizes the scroll to the entry
    /// count or shows the empty marker.
    /// </summary>
    public void LoadLog(SfsListLog sfsListLog)
    {
        logs = sfsListLog;

        vkScrollLog.RecycleAll();
        if (logs != null && logs.logs != null && logs.logs.Count > 0)
        {
            goLogEmpty.SetActive(false);
            vkScrollLog.InitData(logs.logs.Count);
        }
        else
        {
            goLogEmpty.SetActive(true);
        }
    }

    /// <summary>
    /// Called by the scroll for each visible row. The entry first builds its message from the
    /// action map, then the row displays it; logs is always set by LoadLog before InitData creates
    /// rows.
    /// </summary>
    private void OnLogFillItem(int index, GameObject item)
    {
        logs.logs[index].LoadMsgLog(dictLogActions);
        item.GetComponent<UILRoomDetailLogItem>().LoadLog(logs.logs[index]);
    }

    /// <summary>
    /// Every row has the same fixed height of 40.
    /// </summary>
    private int OnLogHeightItem(int index)
    {
        return 40;
    }

    private void ShowEdit()
    {
        ClearUI();

        goRoomEdit.SetActive(true);
        // The edit panel lowers the background's bottom edge by 80 to fit the longer form.
        rectBackground.offsetMin = new Vector2(rectBackground.offsetMin.x, -1 * 80);

        if (config == null)
        {
            config = DatabaseManager._createRoomConfig.GetClanConfig();
        }

        // Opens on the add time tab when the room has add time, otherwise on the over time tab.
        vkTabSlide.Init(roomData.addTime > 0 ? 1 : 0);
        goDropAddTime.SetActive(vkTabSlide.currentIndex == 1);
        goDropOverTime.SetActive(vkTabSlide.currentIndex == 0);

        List<string> lstChoose = new List<string>();
        int index = 0;

        for (int i = 0; i < config.gameTimes.Count; i++)
        {
            lstChoose.Add(VKCommon.ConvertIntegerToTimeString(config.gameTimes[i], false));
        }
        // Preselects the room's current value; if it is not in the list, falls back to the third
        // entry, which needs at least three choices.
        index = config.gameTimes.IndexOf(roomData.gameTime);
        if (index < 0 || index >= config.gameTimes.Count)
        {
            index = 2;
        }
        VKCommon.LoadDropDownMenu(lstChoose, dropGameTime, index, false);

        lstChoose = new List<string>();
        for (int i = 0; i < config.turnTimes.Count; i++)
        {
            lstChoose.Add(VKCommon.ConvertIntegerToTimeString(config.turnTimes[i], false));
        }
        index = config.turnTimes.IndexOf(roomData.turnTime);
        if (index < 0 || index >= config.turnTimes.Count)
        {
            index = 2;
        }
        VKCommon.LoadDropDownMenu(lstChoose, dropTurnTime, index, false);

        lstChoose = new List<string>();
        for (int i = 0; i < config.overTimes.Count; i++)
        {
            lstChoose.Add(VKCommon.ConvertIntegerToTimeString(config.overTimes[i], false));
        }
        index = config.overTimes.IndexOf(roomData.overTime);
        if (index < 0 || index >= config.overTimes.Count)
        {
            // Over time falls back to the last entry.
            index = config.overTimes.Count - 1;
        }
        VKCommon.LoadDropDownMenu(lstChoose, dropOverTime, index, false);

        lstChoose = new List<string>();
        for (int i = 0; i < config.addTimes.Count; i++)
        {
            lstChoose.Add(VKCommon.ConvertIntegerToTimeString(config.addTimes[i], true));
        }
        index = config.addTimes.IndexOf(roomData.addTime);
        if (index < 0 || index >= config.addTimes.Count)
        {
            // Add time falls back to the second-to-last entry, which needs at least two choices.
            index = config.addTimes.Count - 2;
        }
        VKCommon.LoadDropDownMenu(lstChoose, dropAddTime, index, false);

        // The button of the room's current type is disabled to mark it as selected.
        btEditCoNgua.interactable = roomData.isCoUp;
        btEditCoUp.interactable = !roomData.isCoUp;

        // The edit baseline starts equal to the shown scores, so saving without editing resends
        // the stored counts.
        scoreEdit1 = score1;
        scoreEdit2 = score2;
        inpEditScore.text = score1.ToString() + "   -   " + score2.ToString();
    }

    public void OnTabTypeChange()
    {
        goDropOverTime.SetActive(vkTabSlide.currentIndex == 0);
        goDropAddTime.SetActive(vkTabSlide.currentIndex != 0);

        VKAudioController.Instance.PlaySound("tabclick_1", false);
    }

    public void OnScoreEndEdit()
    {
        // Accepts exactly two dash-separated numbers; anything else restores the shown scores,
        // including a negative number that adds a third part or a failed parse. Example: '3 - 1.5'
        // gives 3 and 1.5, while '3 -' fails on the empty part and reverts.
        string[] scores = inpEditScore.text.Split('-');
        try
        {
            if (scores.Length == 2)
            {
                scoreEdit1 = float.Parse(scores[0].Trim());
                scoreEdit2 = float.Parse(scores[1].Trim());

                // The field is rewritten in the spaced a - b format.
                inpEditScore.text = scoreEdit1.ToString() + "   -   " + scoreEdit2.ToString();
            }
            else
            {
                inpEditScore.text = score1.ToString() + "   -   " + score2.ToString();

                scoreEdit1 = score1;
                scoreEdit2 = score2;
            }
        }
        catch
        {
            inpEditScore.text = score1.ToString() + "   -   " + score2.ToString();
            scoreEdit1 = score1;
            scoreEdit2 = score2;
        }
    }
}
