/*
 * Draws one room row from a shared SfsRoom: the bet, the spectator count, the lock state and, for
 * each of two seats, either the player's name, rating, avatar, border, VIP mark and score or a
 * waiting placeholder. LoadInfo redraws all of this, so the lobby refreshes a row by reloading the
 * SfsRoom and calling ReloadRoom. A click joins through the lobby tab's SelectRoom when the row
 * belongs to a lobby, and directly otherwise.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Sfs2X;
using Sfs2X.Entities;
using VKSdk;
using VKSdk.UI;

public class UILLobbyRoom : MonoBehaviour
{
    public UIPlayerInfo uiPlayer1;
    public UIPlayerInfo uiPlayer2;

    [Space(20)]
    public TMP_Text txtScore1;
    public TMP_Text txtScore2;

    [Space(20)]
    public GameObject goWaiting1;
    public GameObject goWaiting2;
    public GameObject goBetIcon;
    public GameObject goLock;

    [Space(20)]
    public Image imgBackground;
    public Image imgVs;

    [Space(20)]
    public VKTextValueChange txtBet;
    public VKTextValueChange txtViewer;

    public SfsRoom sfsRoom;
    public UILLobbyItem uiItem;

    /// <summary>
    /// Sets the room and its owning row before LoadInfo reads them; the name limit is applied to
    /// both seats first.
    /// </summary>
    public void Init(SfsRoom sfsRoom, UILLobbyItem uiItem, int maxNameLength)
    {
        this.sfsRoom = sfsRoom;
        this.uiItem = uiItem;

        uiPlayer1.UpdateMaxNameLength(maxNameLength);
        uiPlayer2.UpdateMaxNameLength(maxNameLength);

        LoadInfo();
        gameObject.SetActive(true);
    }

    public void LoadInfo()
    {
        txtViewer.SetNumber(sfsRoom.room.SpectatorCount);
        txtBet.SetNumber(sfsRoom.sfsRoomDetail.roomBet);

        goLock.SetActive(sfsRoom.room.IsPasswordProtected);

        if (sfsRoom.sfsRoomDetail.player1 != null)
        {
            goWaiting1.SetActive(false);
            uiPlayer1.gameObject.SetActive(true);

            // Only the rating that matches the room type is passed; the other slot gets -1.
            uiPlayer1.LoadUserInfo(sfsRoom.sfsRoomDetail.player1.displayName, 0, sfsRoom.sfsRoomDetail.isCoUp ? -1 : sfsRoom.sfsRoomDetail.player1.eloCoNgua, sfsRoom.sfsRoomDetail.isCoUp ? sfsRoom.sfsRoomDetail.player1.eloCoUp : -1,
                sfsRoom.sfsRoomDetail.player1.avatar, sfsRoom.sfsRoomDetail.player1.border, sfsRoom.sfsRoomDetail.player1.IsVip());
            // Score texts are optional, so each one is checked for null.
            if(txtScore1 != null)
            {
                // Format 0.# shows at most one decimal: 1.0 gives 1 and 0.5 gives 0.5.
                txtScore1.text = sfsRoom.sfsRoomDetail.player1.GetScore().ToString("0.#");
            }
        }
        else
        {
            goWaiting1.SetActive(true);
            uiPlayer1.gameObject.SetActive(false);
            if (txtScore1 != null)
            {
                txtScore1.text = "";
            }
        }

        if (sfsRoom.sfsRoomDetail.player2 != null)
        {
            goWaiting2.SetActive(false);
            uiPlayer2.gameObject.SetActive(true);
            uiPlayer2.LoadUserInfo(sfsRoom.sfsRoomDetail.player2.displayName, 0, sfsRoom.sfsRoomDetail.isCoUp ? -1 : sfsRoom.sfsRoomDetail.player2.eloCoNgua, sfsRoom.sfsRoomDetail.isCoUp ? sfsRoom.sfsRoomDetail.player2.eloCoUp : -1,
                sfsRoom.sfsRoomDetail.player2.avatar, sfsRoom.sfsRoomDetail.player2.border, sfsRoom.sfsRoomDetail.player2.IsVip());
            if (txtScore2 != null)
            {
                txtScore2.text = sfsRoom.sfsRoomDetail.player2.GetScore().ToString("0.#");
            }
        }
        else
        {
            goWaiting2.SetActive(true);
            uiPlayer2.gameObject.SetActive(false);
            if (txtScore2 != null)
            {
                txtScore2.text = "";
            }
        }
    }

    public void ReloadRoom()
    {
        LoadInfo();
    }

    #region BUTTON CLICK ----------
    public void ButtonItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        if(uiItem.uiLobby != null)
        {
            uiItem.uiLobby.tabRoom.SelectRoom(this);
        } else
        {
            // Outside a lobby the user's rating for the room type is passed as myElo, and the
            // statuses are handled the same way as in TabLLobbyRoom.SelectRoom.
            JoinRoomStatus joinRoomStatus = SfsChessManager.Instance.JoinRoomAction(sfsRoom.room.Id, myElo: sfsRoom.sfsRoomDetail.isCoUp ? DatabaseManager._user.elo_up : DatabaseManager._user.elo);

            if (joinRoomStatus == JoinRoomStatus.ROOM_MISING)
            {
                LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/GP_ROOM_REMOVED", true);
                uiItem.RemoveItem();
            }
            else if (joinRoomStatus == JoinRoomStatus.LAG)
            {
                LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
            }
            else
            {
                sfsRoom.Reload(SfsChessManager.Instance.GetRoomById(sfsRoom.room.Id));
                LoadInfo();

                if (joinRoomStatus == JoinRoomStatus.NOT_ENOUGH_MONEY)
                {
                    LPopup.OpenPopup(LPopupType.NOTIFICATION, "50_PopupContents/GP_NOTENOUGH_GOLD", LPopupType.PURCHASE_NOW, LPopupType.SKIP, (isOk) =>
                    {
                        if (isOk)
                        {
                            MenuBarController.Instance.OpenTabShop();
                        }
                    });
                }
            }
        }
    }
    #endregion
}
