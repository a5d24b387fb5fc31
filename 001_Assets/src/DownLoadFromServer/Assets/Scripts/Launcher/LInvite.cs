/*
 * Lists players to invite into the current room on two tabs, lobby players and friends, using a
 * recycling infinite scroll. Init builds both lists from the given users and
 * DatabaseManager._friends, then LoadData fills the scroll for the active tab or shows that tab's
 * empty marker. OnFillItem gives each visible row its player, the isCoUp flag and whether that
 * player was already invited. Scroll callbacks are attached in ShowLayer and detached in
 * HideLayer.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using Sfs2X.Entities;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LInvite : VKLayer
{
	#region VARIABLE
    /// <summary>
    /// Static, so one value is shared by every instance. Init admits a user to the lobby tab only
    /// when that user's position equals it.
    /// </summary>
    public static string _positionFillter;

    [Space(20), Header("===========================================================")]
    public VKButtonSlide vkTabSlide;
    public VKInfiniteScroll vkInfiniteScroll;
    [Space(20)]
    public GameObject goEmptyLobby;
    public GameObject goEmptyFriend;
    [Space(20)]
    public GameObject goBtInviteAll;
    public GameObject goBtCancel;

    bool isCoUp;
    List<GamePlayer> gamePlayers;
    List<GamePlayer> gameFriends;
    /// <summary>
    /// Uids invited from this layer. Init resets the list, and both OnFillItem and invite-all check
    /// it.
    /// </summary>
    List<string> idInviteds;
    #endregion

    #region FUNCTION EXTENDS
    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        vkInfiniteScroll.OnFill += OnFillItem;
        vkInfiniteScroll.OnHeight += OnHeightItem;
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
        vkInfiniteScroll.OnFill -= OnFillItem;
        vkInfiniteScroll.OnHeight -= OnHeightItem;
    }
    #endregion

    #region FUNCTION UI
    public void BtInviteAllClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        List<User> invites = new List<User>();
        int dem = 0;
        // Tab 0 reads the lobby list, and any other tab reads the friends list.
        List<GamePlayer> sources = vkTabSlide.currentIndex == 0 ? gamePlayers : gameFriends;
        for (int i = 0; i < sources.Count; i++)
        {
            // Rows without a matched User are skipped, as are uids already invited. At most 15
            // invites are collected in list order, so 20 eligible players yield the first 15.
            if (sources[i].user != null && !idInviteds.Contains(sources[i].uid))
            {
                invites.Add(sources[i].user);
                dem++;
            }
            if (dem >= 15) break;
        }
        SfsChessManager.Instance.SendInvitePlayerJoinRoom(invites);
        Close();
        if (vkTabSlide.currentIndex == 0)
        {
            VKAnalytics.TrackFirst("first_invite_player_all");
        }
        else
        {
            VKAnalytics.TrackFirst("first_invite_friend_all");
        }
    }

    public void BtCancelClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }

    public void BtBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        Close();
    }
    #endregion

    #region FUNCTION IN APP
    public void OnTabChange()
    {
        LoadData();
        VKAudioController.Instance.PlaySound("tabclick_1");
    }

    /// <summary>
    /// index points into the active tab's list, whose count was passed to InitData in LoadData.
    /// </summary>
    void OnFillItem(int index, GameObject item)
    {
        UILInviteItem itemInvite = item.GetComponent<UILInviteItem>();
        if (vkTabSlide.currentIndex == 0)
        {
            itemInvite.LoadItem(gamePlayers[index], this, isCoUp, idInviteds.Contains(gamePlayers[index].uid), index);
        }
        else
        {
            itemInvite.LoadItem(gameFriends[index], this, isCoUp, idInviteds.Contains(gameFriends[index].uid), index);
        }
    }

    int OnHeightItem(int index)
    {
        // Every row has the same fixed height of 120.
        return 120;
    }

    public void Init(List<User> users, bool isCoUp)
    {
        ClearUI();
        this.isCoUp = isCoUp;
        idInviteds = new List<string>();
        // With an empty users list, gamePlayers is not reassigned here.
        if (users.Count > 0)
        {
            gamePlayers = new List<GamePlayer>();
            for (int i = 0; i < users.Count; i++)
            {
                GamePlayer gp = new GamePlayer(users[i].Name, users[i]);
                // Users with a null or empty position are never added to the lobby tab.
                if (!string.IsNullOrEmpty(gp.position) && gp.position.Equals(_positionFillter))
                {
                    gamePlayers.Add(gp);
                }
            }
        }

        List<DFriendItem> tmpFriends = DatabaseManager._friends;
        if (tmpFriends != null && tmpFriends.Count > 0)
        {
            gameFriends = new List<GamePlayer>();
            tmpFriends.ForEach(delegate (DFriendItem a)
            {
                GamePlayer gp = new GamePlayer(a);
                // Attaches the lobby User whose Name equals friend_id, or null when no user
                // matches. Such friends cannot be invited.
                gp.user = users.FirstOrDefault((User b) => b.Name.Equals(a.friend_id));
                gameFriends.Add(gp);
            });
        }
        // Resets the tab strip to the first tab before loading, so Init always opens on the lobby
        // list.
        vkTabSlide.Init(0);
        LoadData();
    }

    public void LoadData()
    {
        // Recycles the rows and hides the empty markers and buttons before the active tab decides
        // what to show.
        ClearUI();
        if (vkTabSlide.currentIndex == 0)
        {
            if (gamePlayers != null && gamePlayers.Count > 0)
            {
                vkInfiniteScroll.InitData(gamePlayers.Count);
                goBtInviteAll.SetActive(true);
                goBtCancel.SetActive(true);
            }
            else
            {
                goEmptyLobby.SetActive(true);
            }
        }
        else
        {
            if (gameFriends != null && gameFriends.Count > 0)
            {
                vkInfiniteScroll.InitData(gameFriends.Count);
                goBtInviteAll.SetActive(true);
                goBtCancel.SetActive(true);
            }
            else
            {
                goEmptyFriend.SetActive(true);
            }
        }
    }

    public void ItemSelectInvite(UILInviteItem uiItem)
    {
        SfsChessManager.Instance.SendInvitePlayerJoinRoom(uiItem.player.user);
        // Records the uid so the row is drawn as invited on its next fill, and so invite-all skips
        // this player.
        idInviteds.Add(uiItem.player.uid);
        if (vkTabSlide.currentIndex == 0)
        {
            VKAnalytics.TrackFirst("first_invite_player");
        }
        else
        {
            VKAnalytics.TrackFirst("first_invite_friend");
        }
    }

    public void ClearUI()
    {
        vkInfiniteScroll.RecycleAll();
        goEmptyLobby.SetActive(false);
        goEmptyFriend.SetActive(false);
        goBtInviteAll.SetActive(false);
        goBtCancel.SetActive(false);
    }
    #endregion
}
