/*
 * Drives the header of one tournament's detail view: the tournament name, the register and play
 * buttons, and a four-position tab slide whose selection is passed to the owning LTournament to
 * open the rules, standings, match or player panel. OpenTab resets both buttons through ClearUI
 * before ShowButton decides which to reveal. sfsRoom is filled by ShowButton, but the join handler
 * looks the room up again before joining.
 */
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using UnityEngine.UI;

public class TabLTournamentDetail : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public LTournament uiTournament;

    [Space(20)]
    public VKButtonSlide vkTabSlide;

    [Space(20)]
    public Text txtName;

    [Space(20)]
    public GameObject goBtRegister;
    public GameObject goBtPlay;

    private SfsRoom sfsRoom;

    #region UI Events

    public void BtBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        uiTournament.OpenMenu();
    }

    public void BtRegisterClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // The register request is sent only when the popup reports OK; choosing SKIP closes it
        // with nothing sent.
        LPopup.OpenPopup("SIGNUP", "50_PopupContents/TR_REGISTER_CONFIRM", "SIGNUP", "SKIP", (isOk) =>
        {
            if (isOk)
            {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendTournamentRegisterRequest(uiTournament._tournament.tournament.tournament_id);
            }
        });
    }

    public void BtJoinRoomClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Looks up the room for this tournament and the current user; when none exists, the click
        // only plays the sound.
        sfsRoom = SfsChessManager.Instance.GetTournamentRoomByIdAndPlayer(int.Parse(uiTournament._tournamentItem.tournament_id), DatabaseManager._user.userid);
        if (sfsRoom != null)
            SfsChessManager.Instance.JoinRoomGame(sfsRoom.sfsRoomDetail.roomId);
    }

    #endregion

    #region Override functions

    public void OnTabChange()
    {
        // Indices 0 to 3 map to rules, standings, matches and players; any other index opens
        // nothing but still plays the tab sound.
        switch (vkTabSlide.currentIndex)
        {
            case 0:
                uiTournament.OpenRule();
                break;
            case 1:
                uiTournament.OpenStandings();
                break;
            case 2:
                uiTournament.OpenMatch();
                break;
            case 3:
                uiTournament.OpenPlayer();
                break;
        }

        VKAudioController.Instance.PlaySound("tabclick_1");
    }

    #endregion

    #region Public functions

    public void OpenTab(int index)
    {
        ClearUI();

        gameObject.SetActive(true);
        vkTabSlide.Init(index);
        txtName.text = uiTournament._tournament.tournament.name.ToUpper();
        ShowButton();
    }
    
    public void ChangeTab(int index)
    {
        // Re-initialising only on a different index leaves the slide untouched when that tab is
        // already selected.
        if (vkTabSlide.currentIndex != index)
            vkTabSlide.Init(index);
    }

    public void ShowButton()
    {
        // Register shows only while the item allows registration and the tournament has not
        // reached its user limit.
        goBtRegister.SetActive(uiTournament._tournamentItem.AllowRegister() && !uiTournament._tournament.MaxUsers());
        // When received is false, the play button keeps its current state, which after ClearUI
        // means hidden.
        if (uiTournament._tournamentItem.received)
        {
            sfsRoom = SfsChessManager.Instance.GetTournamentRoomByIdAndPlayer(int.Parse(uiTournament._tournamentItem.tournament_id), DatabaseManager._user.userid);
            goBtPlay.SetActive(sfsRoom != null);
        }
    }

    public void ClearUI()
    {
        goBtRegister.SetActive(false);
        goBtPlay.SetActive(false);
        sfsRoom = null;
    }

    public void Close()
    {
        ClearUI();
        gameObject.SetActive(false);
    }

    #endregion
}
