/*
 * Fills one player line of the standings table from a player-point record, the tournament user and
 * a rank. The match, win, draw and loss counts are copied as strings, and the difference column is
 * fixed at "0". A click opens LUserDetail in tournament mode for the stored user.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class UITabStandingsPlayerItem : MonoBehaviour
{
    public UIPlayerInfo uiPlayer;


    [Space(20)]
    public Text txtPosition;
    public Text txtMatch;
    public Text txtWin;
    public Text txtDraw;
    public Text txtLose;
    public Text txtDifference;
    public Text txtPoint;


    [Space(20)]
    public Image imgStatus;


    /// <summary>
    /// Stored by LoadItem so the click handler can build the user detail. A click before any
    /// LoadItem has no user.
    /// </summary>
    private DTournamentUser dUser;
    public void LoadItem(DTournamentPlayerPoint playerPoint, DTournamentUser user, int rank)
    {
        dUser = user;

        uiPlayer.LoadUserInfo(user.display_name, 0, 0, 0, user.avatar, user.border, user.IsVip());
        txtPosition.text = rank.ToString();
        txtMatch.text = playerPoint.tran;
        txtWin.text = playerPoint.thang;
        txtDraw.text = playerPoint.hoa;
        txtLose.text = playerPoint.thua;
        txtDifference.text = "0";
        txtPoint.text = playerPoint.diem.ToString();
        // Makes the line visible once all its fields are filled.
        gameObject.SetActive(true);
    }

    public void ButtonItemClickListener(){
        VKAudioController.Instance.PlaySound(AUDIO.buttonclick_1);

        // Builds the short user info from the user passed to the last LoadItem call.
        DUserInfoShort userInfoShort = new DUserInfoShort(dUser);
        ((LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail")).Init(userInfoShort, LUserDetail.UserDetailType.InTournament);
    }
}
