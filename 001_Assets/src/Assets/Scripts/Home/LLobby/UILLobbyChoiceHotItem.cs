/*
 * Renders one card of the hot-match carousel and joins its room when tapped. LoadItem stores the
 * room and sizes the card, and LoadInfo draws everything from sfsRoom and its sfsRoomDetail. The
 * owning tab updates sfsRoom during polling and calls ReloadRoom to redraw. BtItemClickListener
 * tries to join, refreshes the room, and then handles a gold shortage or an optional native ad.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
public class UILLobbyChoiceHotItem : MonoBehaviour
{
    public UIPlayerInfo uiPlayer1, uiPlayer2;
    [Space(20)]
    public GameObject goStar;
    public GameObject goTitle;
    public Text txtTitle;
    [Space(20)]
    public TMPro.TMP_Text txtScore1;
    public TMPro.TMP_Text txtScore2;
    [Space(20)]
    public GameObject goWaiting1;
    public GameObject goWaiting2;
    [Space(20)]
    public GameObject goBet;
    public VKTextValueChange txtBet;
    public VKTextValueChange txtViewer;
    public Image imgGameType, imgBackgound;
    public RectTransform rectItem;
    public RectTransform rectBackground;
    /// <summary>
    /// Set by LoadItem. The lobby tab's poll also reads it and reloads it in place.
    /// </summary>
    public SfsRoom sfsRoom;

    public void LoadItem(SfsRoom sfsRoom, Vector2 sizeBg)
    {
        this.sfsRoom = sfsRoom;

        rectItem.sizeDelta = sizeBg;
        rectBackground.sizeDelta = sizeBg;
        LoadInfo();
        gameObject.SetActive(true);
    }

    public void LoadInfo()
    {
        imgGameType.sprite = AssetStaticManager.Instance.GetSpriteGameType(sfsRoom.sfsRoomDetail.isCoUp);

        // Defense maps to 1, show match to 0 and tournament to 2. The flags are checked in that
        // order, so defense wins when several are set. If none is set, the background is hidden.
        int modeGame = -1;
        if (sfsRoom.sfsRoomDetail.isDefense)
        {
            modeGame = 1;
        }
        else if (sfsRoom.sfsRoomDetail.isShowMatch)
        {
            modeGame = 0;
        }
        else if (sfsRoom.sfsRoomDetail.isTournament)
        {
            modeGame = 2;
        }

        if (modeGame >= 0)
        {
            imgBackgound.sprite = AssetStaticManager.Instance.GetSpriteGameMode(modeGame);
            imgBackgound.enabled = true;
        }
        else
        {
            imgBackgound.sprite = null;
            imgBackgound.enabled = false;
        }

        // A tournament name replaces the star. Defense rooms with a positive minElo get a suffix,
        // for example "Cup (elo > 1500)".
        if (!string.IsNullOrEmpty(sfsRoom.sfsRoomDetail.tournamentName))
        {
            goStar.SetActive(false);
            if (sfsRoom.sfsRoomDetail.isDefense && sfsRoom.sfsRoomDetail.minElo > 0)
            {
                txtTitle.text = sfsRoom.sfsRoomDetail.tournamentName + " (elo > " + sfsRoom.sfsRoomDetail.minElo + ")";
            }
            else
            {
                txtTitle.text = sfsRoom.sfsRoomDetail.tournamentName;
            }
        }
        else
        {
            txtTitle.text = "";
            goStar.SetActive(true);
        }
        txtViewer.SetNumber(sfsRoom.room.SpectatorCount);

        if (sfsRoom.sfsRoomDetail.roomBet > 0)
        {
            goBet.SetActive(true);
            txtBet.SetNumber(sfsRoom.sfsRoomDetail.roomBet);
        }
        else
        {
            goBet.SetActive(false);
        }

        // Each seat shows either the player or a waiting placeholder. Only the elo for the room's
        // game type is passed, and the other is -1. Scores use "0.#", so 1.5 shows "1.5" and 2
        // shows "2". The score texts are optional.
        if (sfsRoom.sfsRoomDetail.player1 != null)
        {
            uiPlayer1.gameObject.SetActive(true);
            goWaiting1.SetActive(false);
            uiPlayer1.LoadUserInfo(
                sfsRoom.sfsRoomDetail.player1.displayName,
                0,
                sfsRoom.sfsRoomDetail.isCoUp ? -1 : sfsRoom.sfsRoomDetail.player1.eloCoNgua,
                sfsRoom.sfsRoomDetail.isCoUp ? sfsRoom.sfsRoomDetail.player1.eloCoUp : -1,
                sfsRoom.sfsRoomDetail.player1.avatar,
                sfsRoom.sfsRoomDetail.player1.border,
                sfsRoom.sfsRoomDetail.player1.IsVip()
            );
            if (txtScore1 != null)
            {
                txtScore1.text = sfsRoom.sfsRoomDetail.player1.GetScore().ToString("0.#");
            }
        }
        else
        {
            uiPlayer1.gameObject.SetActive(false);
            goWaiting1.SetActive(true);
            if (txtScore1 != null)
            {
                txtScore1.text = "";
            }
        }

        if (sfsRoom.sfsRoomDetail.player2 != null)
        {
            uiPlayer2.gameObject.SetActive(true);
            goWaiting2.SetActive(false);
            uiPlayer2.LoadUserInfo(
                sfsRoom.sfsRoomDetail.player2.displayName,
                0,
                sfsRoom.sfsRoomDetail.isCoUp ? -1 : sfsRoom.sfsRoomDetail.player2.eloCoNgua,
                sfsRoom.sfsRoomDetail.isCoUp ? sfsRoom.sfsRoomDetail.player2.eloCoUp : -1,
                sfsRoom.sfsRoomDetail.player2.avatar,
                sfsRoom.sfsRoomDetail.player2.border,
                sfsRoom.sfsRoomDetail.player2.IsVip()
            );
            if (txtScore2 != null)
            {
                txtScore2.text = sfsRoom.sfsRoomDetail.player2.GetScore().ToString("0.#");
            }
        }
        else
        {
            uiPlayer2.gameObject.SetActive(false);
            goWaiting2.SetActive(true);
            if (txtScore2 != null)
            {
                txtScore2.text = "";
            }
        }
    }

    public void ClearUI()
    {
    }

    public void ReloadRoom()
    {
        if (gameObject.activeSelf)
        {
            LoadInfo();
        }
    }

    /// <summary>
    /// The join uses the user's elo for the room's game type. A missing room or lag opens a popup
    /// and stops. Any other status reloads the room from the manager and redraws it before the
    /// remaining checks.
    /// </summary>
    public void BtItemClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        var statusJoined = SfsChessManager.Instance.JoinRoomAction(sfsRoom.room.Id, "", true, false, sfsRoom.sfsRoomDetail.isCoUp ? DatabaseManager._user.elo_up : DatabaseManager._user.elo);
        if (statusJoined == JoinRoomStatus.ROOM_MISING)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
            return;
        }
        else if (statusJoined == JoinRoomStatus.LAG)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
            return;
        }

        sfsRoom.Reload(SfsChessManager.Instance.GetRoomById(sfsRoom.room.Id));
        LoadInfo();
        if (statusJoined == JoinRoomStatus.NOT_ENOUGH_MONEY)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", (isOk) =>
            {
                if (isOk)
                {
                    MenuBarController.Instance.OpenTabShop(0);
                }
            });
        }
        else
        {
            // For a spectator, the native ad uses streak 4, or 2 for show matches and tournaments,
            // and AllowShowNativePopup decides whether it appears.
            if (!sfsRoom.sfsRoomDetail.IsHavePlayer(DatabaseManager._user.userid))
            {
                int streak = 4;
                if (sfsRoom.sfsRoomDetail.isShowMatch || sfsRoom.sfsRoomDetail.isTournament)
                {
                    streak = 2;
                }
                if (VKAdsManager.Instance.AllowShowNativePopup(streak))
                {
                    LNativeAds.ShowNativeAds(3f, 5f);
                }
            }
        }
    }
}
