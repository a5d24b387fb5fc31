/*
 * Shows one tournament match in detail: both players with their ratings, the play time, the final
 * score when there is one, and a list of log rows below. OpenTab stores the match and hides old
 * log rows. It asks the web service for the log when room_manager_id is above zero, then fills the
 * header through LoadData. LoadLog builds or reuses one UITabMatchInfoItem per log entry.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using Scrmizu;
using UnityEngine.UI;
using System;
using TMPro;

public class TabLTournamentMatchInfo : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public LTournament uiTournament;

    [Space(20)]
    public GameObject goLogItemPrefab;
    public GameObject goLogContent;

    [Space(20)]
    //Player
    public UIPlayerInfo uiPlayer1;
    public UIPlayerInfo uiPlayer2;

    [Space(20)]
    public GameObject goElo1;
    public GameObject goElo2;

    [Space(10)]
    //Score
    public Text txtTime;
    public TMP_Text txtLive;
    public TMP_Text txtPoint1;
    public TMP_Text txtPoint2;

    [Space(10)]
    public GameObject goDotLive;
    public GameObject goGameType1;
    public GameObject goGameType2;

    [Space(10)]
    public Sprite[] sprTicks;
    public Color[] cTicks;

    /// <summary>
    /// Log rows created so far; they are reused by position and hidden rather than destroyed.
    /// </summary>
    private List<UITabMatchInfoItem> uiLogs;

    private DTournamentMatch dMatch;

    #region UI Events

    public void BtBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        uiTournament.CloseMatchInfo();
    }

    #endregion

    #region Public Functions

    public void OpenTab(DTournamentMatch match)
    {
        dMatch = match;
        gameObject.SetActive(true);
        ClearUI();

        if (dMatch.room_manager_id > 0)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendTournamentMatchLogRequest(match.tournament_id, match.room_manager_id);
        }

        LoadData();
    }

    public void LoadData()
    {
        int elo1 = 0;
        int elo2 = 0;
        bool isCoUp = uiTournament._tournament.tournament.IsCoUp();

        // An avatar of "none" marks an empty slot: its elo badge is hidden and a rating of 0 is
        // passed on.
        if (dMatch.player1.avatar.Equals("none"))
            goElo1.SetActive(false);
        else
        {
            goElo1.SetActive(true);
            elo1 = isCoUp ? dMatch.player1.elo_up : dMatch.player1.elo;
        }

        if (dMatch.player2.avatar.Equals("none"))
            goElo2.SetActive(false);
        else
        {
            goElo2.SetActive(true);
            elo2 = isCoUp ? dMatch.player2.elo_up : dMatch.player2.elo;
        }

        // For a co-up tournament, elo_up goes in the fourth argument with -1 in the third;
        // otherwise elo goes in the third and -1 in the fourth.
        uiPlayer1.LoadUserInfo(dMatch.player1.displayName, 0, isCoUp ? -1 : elo1, isCoUp ? elo1 : -1, dMatch.player1.avatar, dMatch.player1.border, dMatch.player1.IsVip());
        uiPlayer2.LoadUserInfo(dMatch.player2.displayName, 0, isCoUp ? -1 : elo2, isCoUp ? elo2 : -1, dMatch.player2.avatar, dMatch.player2.border, dMatch.player2.IsVip());

        txtLive.text = "";
        goDotLive.SetActive(false);

        if (string.IsNullOrEmpty(dMatch.time_play))
            txtTime.text = "--/--/----";
        else
            txtTime.text = dMatch.time_play;

        txtPoint1.text = "";
        txtPoint2.text = "";
        List<double> scores = dMatch.GetScores();

        // Scores show only when at least two are returned; "0.#" turns 1.5 into "1.5" and 2 into
        // "2". The live label then reads the full-time text.
        if (scores != null && scores.Count >= 2)
        {
            txtPoint1.text = scores[0].ToString("0.#");
            txtPoint2.text = scores[1].ToString("0.#");
            txtLive.text = VKLanguage.GetI2LanguageTranslation("FULLTIME");
        }
    }

    public void LoadLog(List<DTournamentLogItem> log)
    {
        if (uiLogs == null)
            uiLogs = new List<UITabMatchInfoItem>();

        // Every existing row is hidden first, so rows beyond the new log's length stay hidden; a
        // null log leaves them all hidden.
        uiLogs.ForEach(a =>
        {
            a.gameObject.SetActive(false);
        });

        if (log != null)
        {
            for (int i = 0; i < log.Count; i++)
            {
                UITabMatchInfoItem item = null;
                if (i < uiLogs.Count)
                    item = uiLogs[i];
                else
                {
                    item = VKCommon.CreateGameObject<UITabMatchInfoItem>(goLogItemPrefab, goLogContent);
                    uiLogs.Add(item);
                }

                // i is passed on so the row can number itself from 1.
                item.LoadItem(log[i], sprTicks, cTicks, i);
            }
        }
    }

    public void ClearUI()
    {
        if (uiLogs != null)
        {
            uiLogs.ForEach(a =>
            {
                a.gameObject.SetActive(false);
            });
        }
    }

    public void Close()
    {
        ClearUI();
        gameObject.SetActive(false);
    }

    #endregion
}
