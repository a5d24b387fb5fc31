/*
 * A bracket node for one playoff match. It shows both players, the play time, the score, a winner
 * arrow, connector lines, and a cup for the final. When the match record has at least two scores,
 * the node is treated as finished and shows those scores as full time. Otherwise it looks for a
 * running tournament room and, if found, marks the node live and shows scores from the room. The
 * click handler uses the same room lookup to join a live game, or opens match info through the
 * standings tab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UITabStandingsPlayoffItem : MonoBehaviour
{
    public TabLTournamentStandings uiTabStandings;

    [Space(20)]
    public UIPlayerInfo uiPlayer1;
    public UIPlayerInfo uiPlayer2;

    [Space(20)]
    public Text txtTime;
    public Text txtLive;

    [Space(20)]
    public Text txtPoint1;
    public Text txtPoint2;


    [Space(20)]
    public GameObject goCup;
    public GameObject goDotLive;
    public GameObject goArrowWin;

    [Space(20)]
    public Image imgLine1;
    public Image imgLine3;
    public Image imgLine4;

    /// <summary>
    /// Set by LoadItem, then read by LoadSfsRoom and the click handler.
    /// </summary>
    public DTournamentMatch dMatch;

    /// <summary>
    /// haveNext toggles imgLine3, haveBack toggles imgLine4, and a zero lineSize hides imgLine1.
    /// isFinish shows the cup and moves the time label's x from -140 to -110.
    /// </summary>
    public void LoadItem(DTournamentMatch match, bool haveNext, bool haveBack, Vector2 lineSize, bool isFinish = false)
    {
        dMatch = match;

        goCup.SetActive(isFinish);
        txtTime.transform.localPosition = new Vector3(isFinish ? -110 : -140, txtTime.transform.localPosition.y, txtTime.transform.localPosition.z);
        gameObject.SetActive(true);
        // The live label, live dot and score labels are cleared on every load, so a reused node
        // keeps nothing from its previous match.
        txtLive.text = "";
        goDotLive.SetActive(false);
        if (string.IsNullOrEmpty(match.time_play))
        {
            txtTime.text = "--/--/----";
        }
        else
        {
            txtTime.text = match.time_play;
        }

        txtPoint1.text = "";
        txtPoint2.text = "";

        List<double> scores = match.GetScores();
        // Example: scores [2, 1] move the arrow to txtPoint1's height, [1, 3] move it to
        // txtPoint2's height, and [1, 1] hide it.
        if (scores != null && scores.Count >= 2)
        {
            goArrowWin.SetActive(true);
            txtPoint1.text = scores[0].ToString();
            txtPoint2.text = scores[1].ToString();
            txtLive.text = VKLanguage.GetI2LanguageTranslation("FULLTIME");
            if (scores[0] > scores[1])
            {
                goArrowWin.transform.localPosition = new Vector3(goArrowWin.transform.localPosition.x, txtPoint1.transform.localPosition.y, 0);
            }
            else if (scores[0] < scores[1])
            {
                goArrowWin.transform.localPosition = new Vector3(goArrowWin.transform.localPosition.x, txtPoint2.transform.localPosition.y, 0);
            }
            else
            {
                goArrowWin.SetActive(false);
            }
        }
        else
        {
            goArrowWin.SetActive(false);
            // Only matches without two scores look for a live room.
            LoadSfsRoom();
        }

        imgLine3.gameObject.SetActive(haveNext);
        imgLine4.gameObject.SetActive(haveBack);
        // The line is shown only for a non-zero size, and its size is applied either way.
        imgLine1.gameObject.SetActive(lineSize != Vector2.zero);
        imgLine1.rectTransform.sizeDelta = lineSize;

        uiPlayer1.LoadUserInfo(match.player1.displayName, 0, 0, -1, match.player1.avatar, match.player1.border, match.player1.IsVip());
        uiPlayer2.LoadUserInfo(match.player2.displayName, 0, 0, -1, match.player2.avatar, match.player2.border, match.player2.IsVip());
    }


    private void LoadSfsRoom()
    {
        SfsRoom sfsRoom = SfsChessManager.Instance.GetTournamentRoomByIdAndPlayer(dMatch.tournament_id, dMatch.player1.userid, dMatch.player2.userid);
        // No room leaves the live label, dot and scores empty. A room with no detail marks the
        // node live but leaves the scores empty.
        if (sfsRoom != null)
        {
            txtLive.text = VKLanguage.GetI2LanguageTranslation("LIVE");
            goDotLive.SetActive(true);
            if (sfsRoom.sfsRoomDetail != null)
            {
                SfsPlayerInfo player1 = sfsRoom.sfsRoomDetail.GetPlayerById(dMatch.player1.userid);
                if (player1 != null)
                {
                    // The "0.#" format keeps at most one decimal place: 1.5 shows "1.5" and 2
                    // shows "2". A player missing from the room shows "0".
                    txtPoint1.text = player1.GetScore().ToString("0.#");
                }
                else
                {
                    txtPoint1.text = "0";
                }
                SfsPlayerInfo player2 = sfsRoom.sfsRoomDetail.GetPlayerById(dMatch.player2.userid);
                if (player2 != null)
                {
                    txtPoint2.text = player2.GetScore().ToString("0.#");
                }
                else
                {
                    txtPoint2.text = "0";
                }
            }
        }
    }
    /// <summary>
    /// Hides the node and its cup. The next LoadItem shows it again.
    /// </summary>
    public void ClearUI()
    {
        goCup.SetActive(false);
        gameObject.SetActive(false);
    }
    public void ButtonItemClickListener()
    {
        VKAudioController.Instance.PlaySound(AUDIO.buttonclick_1);
        // The dot is active only if a room was found at load time. The room is looked up again
        // here, and if it has gone since then, the click falls back to match info.
        if (goDotLive.activeSelf)
        {
            SfsRoom sfsRoom = SfsChessManager.Instance.GetTournamentRoomByIdAndPlayer(dMatch.tournament_id, dMatch.player1.userid, dMatch.player2.userid);
            if (sfsRoom != null)
            {
                SfsChessManager.Instance.JoinRoomGame(sfsRoom.sfsRoomDetail.roomId);
            }
            else
            {
                uiTabStandings.uiTournament.OpenMatchInfo(dMatch);
            }
        }
        else
        {
            uiTabStandings.uiTournament.OpenMatchInfo(dMatch);
        }
    }
}
