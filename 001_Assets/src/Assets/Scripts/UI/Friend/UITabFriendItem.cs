/*
 * One row of the friends list, filled by TabLCommunityFriend.OnFillItem with either a friend or
 * invite record or a searched user. The isFriend flag and online status from SfsChessManager
 * decide which buttons show; the background alternates between two colours. Delete, accept,
 * cancel, invite and row clicks are handed back to the tab with this row or its index and id.
 * Attack and view act directly: attack opens a board-creation popup that sets the user to
 * auto-invite. View joins the room stored in the friend's "roomId" buddy variable.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using TMPro;
using I2.Loc;
using VKSdk.WebService;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;

public class UITabFriendItem : MonoBehaviour
{
    public UIPlayerInfo uiPlayer;
    public Image imgBackground;
    public GameObject goOnline;
    public GameObject goOnlineTick;
    public GameObject goBtDelete;
    public GameObject goBtAttack;
    public GameObject goBtView;
    public GameObject goBtInvite;
    public GameObject goBtCancel;
    public GameObject goBtAccept;

    /// <summary>
    /// Only one of the two data fields is set per fill; ClearUI nulls both so a reused row keeps no
    /// stale record. index is the row's list position, copied into the tab's indexCache.
    /// </summary>
    public DFriendItem dFriendData;
    public DUserInfoShort dUserData;
    public int index;

    private TabLCommunityFriend tabFriend;

    public void LoadItem(DFriendItem data, TabLCommunityFriend tab, Color[] cBgs, bool isFriend, int index)
    {
        this.ClearUI();
        this.index = index;
        this.dFriendData = data;
        this.tabFriend = tab;
        if (isFriend)
        {
            var status = SfsChessManager.Instance.IsFriendOnline(data.friend_id);
            var isPlaying = SfsChessManager.Instance.IsPlayerOnlineLobby(data.friend_id);
            // Offline friends get only delete. Online friends in the lobby get attack; online
            // friends not in the lobby get view.
            this.goBtDelete.SetActive(!status);
            this.goBtView.gameObject.SetActive(status && !isPlaying);
            this.goBtAttack.gameObject.SetActive(status && isPlaying);

        }
        else
        {
            this.goBtDelete.SetActive(false);

            this.goBtAttack.SetActive(false);
            this.goBtView.SetActive(false);
        }
        this.goBtInvite.SetActive(false);
        // Invites (isFriend false) show accept and cancel; friends show neither.
        this.goBtCancel.SetActive(!isFriend);
        this.goBtAccept.SetActive(!isFriend);
        this.goOnline.SetActive(true);
        this.goOnlineTick.SetActive(SfsChessManager.Instance.IsFriendOnline(data.friend_id));
        this.LoadItem(cBgs, index);

        this.uiPlayer.LoadUserInfo(data.f_displayname, data.f_gold_money, data.f_elo, data.f_elo_up, data.f_avatar, data.f_border, data.IsVip());
        this.gameObject.SetActive(true);
    }

    public void LoadItem(DUserInfoShort data, TabLCommunityFriend tab, Color[] cBgs, bool isFriend, int index)
    {
        this.ClearUI();
        this.index = index;
        this.dUserData = data;
        this.tabFriend = tab;

        this.goBtDelete.SetActive(false);

        this.goBtAttack.SetActive(false);
        this.goBtView.SetActive(false);

        this.goBtCancel.SetActive(false);
        this.goBtAccept.SetActive(false);
        this.goBtInvite.SetActive(!isFriend);
        this.goOnline.SetActive(true);
        // Search rows take their online tick from lobby presence, while friend rows use
        // IsFriendOnline.
        this.goOnlineTick.SetActive(SfsChessManager.Instance.IsPlayerOnlineLobby(data.userid));
        this.LoadItem(cBgs, index);

        this.uiPlayer.LoadUserInfo(data.display_name, data.gold_money, data.elo, data.elo_up, data.avatar, data.border, data.IsVip());
        this.gameObject.SetActive(true);
    }

    private void LoadItem(Color[] cBgs, int index)
    {
        if (cBgs != null)
        {
            // Rows alternate between the first two colours, e.g. index 5 uses cBgs[1]; a non-null
            // array needs at least two entries.
            this.imgBackground.color = cBgs[index % 2];
        }
    }

    public void ClearUI()
    {
        this.dFriendData = null;
        this.dUserData = null;
    }

    public void BtFriendItemClick()
    {
        this.tabFriend.ItemFriendSelect(this);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtDeleteItemClick()
    {
        this.tabFriend.DeleteFriend(this);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtCancelItemClick()
    {
        // Sends the invite record's id, the same value accept uses, not friend_id.
        this.tabFriend.CancelInvitation(this.index, this.dFriendData.id);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtAcceptItemClick()
    {
        this.tabFriend.AcceptInvitation(this.index, this.dFriendData.id);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtInviteItemClick()
    {
        this.tabFriend.SendInvitation(this);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtAttackItemClick()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        var uiLobbyPopup = (LLobbyPopup) VKLayerController.Instance.ShowLayer("LLobbyPopup");
        uiLobbyPopup.InitCreateBoard(false, "", SfsChessManager._gameInfo.GetBets(), () =>
        {
            // The auto-invite user is only set once the popup invokes this callback.
            SfsChessManager._userAutoInvite = SfsChessManager.Instance.GetUserByName(this.dFriendData.friend_id);
        });
    }

    public void BtViewItemClick()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        Buddy user = SfsChessManager.Instance.GetBuddyByName(this.dFriendData.friend_id);
        // A missing or offline buddy gives the room-removed popup without trying to join.
        if (user == null || user.IsOnline == false)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED");
            return;
        }
        try
        {
            if (user.ContainsVariable("roomId"))
            {
                // The roomId variable is read as an int; any exception while reading it or joining
                // ends in the room-removed popup below. If the variable is absent, nothing
                // happens.
                int roomId = ((Variable)user.GetVariable("roomId")).GetIntValue();
                if (roomId > 0)
                {
                    // Missing room, lag and not-enough-money each show their own popup; any other
                    // status shows nothing here.
                    JoinRoomStatus enoughMoney = SfsChessManager.Instance.JoinRoomAction(roomId, "", false, false, -99);
                    if (enoughMoney == JoinRoomStatus.ROOM_MISING)
                    {
                        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED");
                        return;
                    }
                    else if (enoughMoney == JoinRoomStatus.LAG)
                    {
                        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_UNSTABLE_CONNECTION");
                        return;
                    }
                    else if (enoughMoney == JoinRoomStatus.NOT_ENOUGH_MONEY)
                    {
                        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", (isOk) =>
                        {
                            if (isOk)
                            {
                                // Accepting the gold popup opens shop tab 0.
                                MenuBarController.Instance.OpenTabShop(0);
                            }
                        }, false);
                    }
                }
                else
                {
                    LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED");
                }
            }
        }

        catch
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED");
        }
    }
}
