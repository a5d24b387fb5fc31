/*
 * Fills one match row of the tournament match tab: both players, their ratings, the play time, and
 * either a final score or a live state. A match counts as finished when GetScores returns at least
 * two values, which shows the full-time marker. Otherwise LoadSfsRoom looks for a room holding
 * this tournament and both players; when found, it marks the row live and shows that room's
 * scores. The click handler uses the same full-time marker to choose between opening match info
 * and joining the room.
 */
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using VKSdk;

[RequireComponent(typeof(RectTransform))]
public class UITabMatchMatchItem : MonoBehaviour
{
    public TabLTournamentMatch uiTabMatch;

    [Space(20)]
    //Player
    public UIPlayerInfo uiPlayer1;
    public UIPlayerInfo uiPlayer2;

    [Space(20)]
    //Score
    public Text txtTime;
    public TMP_Text txtPoint1;
    public TMP_Text txtPoint2;

    [Space(20)]
    public GameObject goElo1;
    public GameObject goElo2;

    [Space(20)]
    //Status
    public GameObject goLive;
    public GameObject goFullTime;

    private DTournamentMatch dMatch;

    public void LoadItem(DTournamentMatch match)
    {

        // Both status markers are reset first, because a pooled row is reloaded for different
        // matches.
        goLive.SetActive(false);
        goFullTime.SetActive(false);

        dMatch = match;

        int elo1 = 0;
        int elo2 = 0;
        // An avatar of "none" marks an empty slot: the elo badge is hidden and the rating stays 0;
        // otherwise IsCoUp picks elo_up over elo.
        if (match.player1.avatar.Equals("none"))
            goElo1.SetActive(false);
        else
        {
            goElo1.SetActive(true);
            elo1 = uiTabMatch.uiTournament._tournament.tournament.IsCoUp() ? match.player1.elo_up : match.player1.elo;
        }

        if (match.player2.avatar.Equals("none"))
            goElo2.SetActive(false);
        else
        {
            goElo2.SetActive(true);
            elo2 = uiTabMatch.uiTournament._tournament.tournament.IsCoUp() ? match.player2.elo_up : match.player2.elo;
        }

        // Unlike the detail tab, the rating always goes in the third argument, with -1 in the
        // fourth.
        uiPlayer1.LoadUserInfo(match.player1.displayName, 0, elo1, -1, match.player1.avatar, match.player1.border, match.player1.IsVip());
        uiPlayer2.LoadUserInfo(match.player2.displayName, 0, elo2, -1, match.player2.avatar, match.player2.border, match.player2.IsVip());

        txtPoint1.text = "";
        txtPoint2.text = "";
        List<double> scores = match.GetScores();

        if (scores != null && scores.Count >= 2)
        {
            txtPoint1.text = scores[0].ToString("0.#");
            txtPoint2.text = scores[1].ToString("0.#");
            goFullTime.SetActive(true);
        }
        
        if (string.IsNullOrEmpty(match.time_play))
            txtTime.text = "--/--/----";
        else
            txtTime.text = match.time_play;

        if (!goFullTime.activeSelf)
            LoadSfsRoom();

        gameObject.SetActive(true);
    }

    private void LoadSfsRoom()
    {
        SfsRoom sfsRoom = SfsChessManager.Instance.GetTournamentRoomByIdAndPlayer(dMatch.tournament_id, dMatch.player1.userid, dMatch.player2.userid);
        
        if ( sfsRoom != null)
        {
            goLive.SetActive(true);

            // Without room detail the row shows as live but keeps empty score texts; a player
            // missing from the room shows "0".
            if (sfsRoom.sfsRoomDetail != null)
            {
                SfsPlayerInfo playerInfo1 = sfsRoom.sfsRoomDetail.GetPlayerById(dMatch.player1.userid);
                if (playerInfo1 != null)
                    txtPoint1.text = playerInfo1.GetScore().ToString("0.#");
                else
                    txtPoint1.text = "0";

                SfsPlayerInfo playerInfo2 = sfsRoom.sfsRoomDetail.GetPlayerById(dMatch.player2.userid);
                if (playerInfo2 != null)
                    txtPoint2.text = playerInfo2.GetScore().ToString("0.#");
                else
                    txtPoint2.text = "0";
            }
        }
    }

    #region Button Events

    public void ButtonItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        if (goFullTime.activeSelf)//Full time
           uiTabMatch.uiTournament.OpenMatchInfo(dMatch);           
        else//(Join room)or (Wait Room)
        {
            // The room is looked up again at click time; if none is found, match info opens
            // instead of a join.
            SfsRoom sfsRoom = SfsChessManager.Instance.GetTournamentRoomByIdAndPlayer(dMatch.tournament_id, dMatch.player1.userid, dMatch.player2.userid);

            if (sfsRoom != null)
                SfsChessManager.Instance.JoinRoomGame(sfsRoom.sfsRoomDetail.roomId);          
            else               
                uiTabMatch.uiTournament.OpenMatchInfo(dMatch);
        }
    }

    #endregion
}
