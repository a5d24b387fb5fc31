/*
 * Shows a popup about another player, filled from either a friend record or a short user record by
 * one of two Init overloads. Init clears the UI, stores the user id and detail type, and sets up
 * the action buttons. It then requests statistics for the slide's current index. Replies come back
 * through OnWebServiceResponse, which is registered in ShowLayer and removed in HideLayer.
 * Statistics for slide index 0 and 1 are cached in sttCoNgua and sttCoUp, so switching back to a
 * tab reuses them instead of sending another request. The first statistics reply also refreshes
 * the header, the add button and the story button, and a fetched story text is cached for later
 * clicks.
 */
using I2.Loc;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using System;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;
using TMPro;
public class LUserDetail : VKLayer
{
    /// <summary>
    /// The context the popup was opened from. In the code here only InBattle changes behaviour: it
    /// shows the kick button and lets BtKickClickListener act.
    /// </summary>
    public enum UserDetailType
    {
        Normal,
        InRank,
        InBattle,
        InViewer,
        InChat,
        InInvite,
        InTournament,
    }

    [Space(20)]
    [Header("===========================================================")]
    public UIPlayerInfo uiPlayerInfo;

    [Space(20)]
    public VKButtonSlide statisticSlide;
    [Space(20)]
    public TMP_Text txtUserId;
    public TMP_Text txtEloName;
    public Text txtTotal;
    public Text txtTotalWin;
    public Text txtTotalDraw;
    public Text txtTotalLose;
    public Text txtWinRate;

    [Space(20)]
    public Button btChat;
    public Button btAdd;
    public Button btDelete;
    public Button btReport;
    public Button btBlock;
    public Button btInvite;
    public Button btKick;
    public Button btView;
    public Button btBattle;
    public Button btStory;
    public Button btStatistic;

    [Space(20)]
    public Text txtStory;
    public GameObject goStatistic;
    public GameObject goStory;

    /// <summary>
    /// Each Init overload sets one of these, and ClearUI resets neither. BtAddFriendClickListener
    /// tests dUser first, while the battle and view handlers read dFriend.friend_id.
    /// </summary>
    private DFriendItem dFriend;
    private DUserInfoShort dUser;
    /// <summary>
    /// Cached statistics for slide index 0 and slide index 1. LoadUserStatistic fills them, and
    /// ClearUI sets both back to null.
    /// </summary>
    private DUserStatistic sttCoNgua;
    private DUserStatistic sttCoUp;
    private UserDetailType detailType;
    private string userId;

    /// <summary>
    /// False until the first statistics reply has been applied to the header. ClearUI resets it, so
    /// every Init refreshes the header once from the server record.
    /// </summary>
    private bool isFirstLoad = false;
    private bool isFriend = false;
    /// <summary>
    /// Story text from the last userStory reply, where null means not fetched yet.
    /// BtStoryClickListener tests IsNullOrEmpty, so an empty story is requested again on each
    /// click.
    /// </summary>
    private string storyCache;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // Listens while the layer is shown. HideLayer removes the same handler, so replies that
        // arrive after hiding are not handled by this popup.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);

        statisticSlide.Init();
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
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
    }

    public void BtAddFriendClickListener()
    {
        VKLayerController.Instance.ShowLoading();
        // A short user record sends a friend request by display name, and its friendAdd reply
        // hides the loading. A friend record instead accepts with the friend id and closes the
        // popup at once.
        if (dUser != null)
        {
            GameWebService.SendFriendAddRequest(dUser.display_name, "Kết bạn với mình nhé");
        }
        else if (dFriend != null)
        {
            GameWebService.SendFriendAcceptRequest("1", dFriend.id);
            Close();
        }
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtDeleteFriendClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // The name comes from the friend record when one is set, otherwise from the short user
        // record.
        string friendName = dFriend != null ? dFriend.f_displayname : dUser.display_name;
        // The id is captured now, so the confirm callback deletes the user who was shown at click
        // time. The friendDelete reply then swaps the delete button for the add button.
        string friendId = userId;
        LPopup.OpenPopup("REMOVE_FRIEND", string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/FR_REMOVE_CONFIRM"), ("["+friendName+"]").FillColorString(VKCommon.HEX_GREEN)), "REMOVE", "NO",delegate (bool isOk){
            if (isOk) {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendFriendDeleteRequest(friendId);
            }
        });
    }

    public void BtChatClickListener()
    {
        VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_FEATURE_DEVELOPING");
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtReportClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        ((LReportPopup)VKLayerController.Instance.ShowLayer(nameof(LReportPopup))).AddUserReport(userId);
    }

    public void BtBlockClickListener()
    {
        VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_BLOCK_PLAYER_SUCCESS");
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtInviteClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKNotifyController.Instance.AddNotify("50_PopupContents/SYS_FEATURE_DEVELOPING");
    }

    public void BtKickClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Only a battle context acts. On confirm, the popup closes first and then the kick is sent
        // with the short record's userid.
        if (detailType == UserDetailType.InBattle)
        {
            LPopup.OpenPopup("ROOM_KICK", string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/GP_ROOM_KICK_CONFIRM"), ("["+dUser.display_name+"]").FillColorString(VKCommon.HEX_GREEN)), "KICK",
"NO", delegate (Boolean isOk)
{
    if (!isOk) return;
    try
    {
        Close();
        SfsChessManager.Instance.SendKickPlayer(dUser.userid);
    }
    catch (Exception e) { }
}, false);
        }
    }

    public void BtBattleClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        ((LLobbyPopup)VKLayerController.Instance.ShowLayer(nameof(LLobbyPopup))).InitCreateBoard(false, "", SfsChessManager._gameInfo.GetBets(), delegate {
            // Runs as the lobby's create-board callback. It records the player looked up by
            // dFriend.friend_id as the automatic invite target, then closes this popup.
            SfsChessManager._userAutoInvite = SfsChessManager.Instance.GetUserByName(dFriend.friend_id);
            Close();
        });
    }

    public void BtViewClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // An offline or missing buddy gets the room-removed notice before any room lookup.
        Buddy buddy = SfsChessManager.Instance.GetBuddyByName(dFriend.friend_id);
        if (buddy == null || !buddy.IsOnline)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
            return;
        }
        try
        {
            // Without a roomId variable the try block ends, and the method returns with no popup
            // at all.
            if (buddy.ContainsVariable("roomId"))
            {
                int roomId = buddy.GetVariable("roomId").GetIntValue();
                if (roomId > 0)
                {
                    JoinRoomStatus joinRoom = SfsChessManager.Instance.JoinRoomAction(roomId);
                    // SUCCESS closes this popup. Each other listed status shows its own notice,
                    // and a status that is not listed shows nothing.
                    if (joinRoom == JoinRoomStatus.SUCCESS)
                    {
                        Close();
                    }
                    if (joinRoom == JoinRoomStatus.ROOM_MISING)
                    {
                        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
                    }
                    else if (joinRoom == JoinRoomStatus.LAG)
                    {
                        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/SYS_UNSTABLE_CONNECTION", true);
                    }
                    else if (joinRoom == JoinRoomStatus.NOT_ENOUGH_MONEY)
                    {
                        // Accepting the purchase offer closes this popup before the shop tab
                        // opens.
                        LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_NOTENOUGH_GOLD", "PURCHASE_NOW", "SKIP", delegate (bool isOk) {
                            if (isOk)
                            {
                                Close();
                                MenuBarController.Instance.OpenTabShop();
                            }
                        });
                    }
                }
                else
                {
                    // A roomId of 0 or below is treated like a removed room.
                    LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
                }
                return;
            }
        }catch(Exception noroom)
        {
            // Any exception while reading the variable or joining ends with the room-removed
            // notice.
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/GP_ROOM_REMOVED", true);
        }
    }

    public void BtStoryClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Fetches only when nothing is cached. The userStory reply stores the text and shows the
        // story panel.
        if (string.IsNullOrEmpty(storyCache))
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendUserStoryRequest(userId);
        }
        else
        {
            LoadStory(storyCache);
        }
    }

    public void BtStatisticClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        // Returns to the statistics panel without sending a request.
        ShowUIStory(false);
    }

    public void BtBackClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    /// <summary>
    /// Called when the statistics slide changes. It reuses the cached result for the new index or
    /// requests it.
    /// </summary>
    public void OnTabChange()
    {
        SendGetUserStatistic();
        VKAudioController.Instance.PlaySound("tabclick_1");
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            // The loading is hidden before the id check. A reply for a different user is dropped,
            // so a late answer for a player shown earlier cannot overwrite the current one.
            case "playerInfo":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DUserStatistic userStatistic = JsonMapper.ToObject<DUserStatistic>(data);
                    if (!userStatistic.uinfo.userid.Equals(userId))
                    {
                        return;
                    }
                    LoadUserStatistic(userStatistic);
                }
                break;
            case "userStory":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    DUserVip userVip = JsonMapper.ToObject<DUserVip>(data);
                    storyCache = userVip.desc;
                    // A null description is stored as an empty string, so LoadStory never receives
                    // null.
                    if (storyCache == null)
                    {
                        storyCache = "";
                    }
                    LoadStory(storyCache);
                }
                break;
            case "friendAdd":
                // While an LCommunity layer exists, this handler neither hides the loading nor
                // shows the success notice. On success it still disables the add button.
                if (!VKLayerController.Instance.IsLayerExisted(nameof(LCommunity)))
                {
                    VKLayerController.Instance.HideLoading();
                    if (status == VKWebServiceStatus.OK)
                    {
                        VKNotifyController.Instance.AddNotify("50_PopupContents/FR_INVITE_SUCCESS", VKNotifyController.TypeNotify.Success);
                        VKAnalytics.TrackFirst("first_friend_add");
                    }
                }
                if (status == VKWebServiceStatus.OK)
                {
                    btAdd.interactable = false;
                }
                break;
            case "friendDelete":
                if (!VKLayerController.Instance.IsLayerExisted(nameof(LCommunity)))
                {
                    VKLayerController.Instance.HideLoading();
                    if (status == VKWebServiceStatus.OK)
                    {
                        VKNotifyController.Instance.AddNotify("50_PopupContents/FR_REMOVE_SUCCESS", VKNotifyController.TypeNotify.Success);
                    }
                }
                // After a successful delete, the popup offers adding the player instead of
                // deleting.
                if (status == VKWebServiceStatus.OK)
                {
                    btDelete.gameObject.SetActive(false);
                    btAdd.gameObject.SetActive(true);
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// ClearUI must run first, because it resets the caches and the isFirstLoad flag that
    /// LoadUserStatistic depends on.
    /// </summary>
    public void Init(DFriendItem dFriend, UserDetailType type, bool isFriend = false)
    {
        ClearUI();
        statisticSlide.Init();
        this.dFriend = dFriend;
        detailType = type;
        userId = dFriend.friend_id;
        this.isFriend = isFriend;

        LoadButtons();

        btStory.gameObject.SetActive(dFriend.IsVip());

        // Only for friends. An online friend outside the lobby gets View, and an online friend in
        // the lobby gets Battle. An offline friend gets neither, as LoadButtons left them hidden.
        if (isFriend)
        {
            bool isOnline = SfsChessManager.Instance.IsFriendOnline(dFriend.friend_id);
            bool isInLobby = SfsChessManager.Instance.IsPlayerOnlineLobby(dFriend.friend_id);
            btView.gameObject.SetActive(isOnline && !isInLobby);
            btBattle.gameObject.SetActive(isOnline && isInLobby);
        }

        txtUserId.text = userId;
        uiPlayerInfo.LoadUserInfo(dFriend.f_displayname, dFriend.f_gold_money, -1, -1 , dFriend.f_avatar, dFriend.f_border, dFriend.IsVip());
        uiPlayerInfo.LoadElo(dFriend.f_elo, -1, txtEloName);

        // Requests or reuses statistics for the current slide index. The first reply then
        // refreshes the header from the server record.
        SendGetUserStatistic();
    }
    /// <summary>
    /// staticType sets the starting slide index and picks which elo to show. With 0 the call passes
    /// elo and -1; with 1 it passes -1 and elo_up.
    /// </summary>
    public void Init(DUserInfoShort dUser, UserDetailType type, bool canKick = false, int staticType = 0)
    {
        ClearUI();
        statisticSlide.Init(staticType);
        this.dUser = dUser;
        detailType = type;
        userId = dUser.userid;
        // Friendship is looked up in the local database rather than passed in.
        isFriend = DatabaseManager.Instance.CheckIsFriend(userId);

        LoadButtons();

        btStory.gameObject.SetActive(dUser.IsVip());
        // Overrides LoadButtons: no add button for an existing friend, or when the display name
        // equals the signed-in user's.
        btAdd.gameObject.SetActive(!isFriend && !dUser.display_name.Equals(DatabaseManager._user.display_name));
        // In a battle the kick button stays visible but can be clicked only when canKick is true.
        btKick.interactable = canKick;

        txtUserId.text = userId;
        uiPlayerInfo.LoadUserInfo(dUser.display_name, dUser.gold_money, -1, -1, dUser.avatar, dUser.border, dUser.IsVip());
        uiPlayerInfo.LoadElo(staticType == 0 ? dUser.elo : -1, staticType == 1 ? dUser.elo_up : -1, txtEloName);

        SendGetUserStatistic();
    }

    /// <summary>
    /// Sets the baseline visibility from detailType and isFriend. Both Init overloads call it after
    /// ClearUI and then adjust single buttons, such as the btView that ClearUI leaves untouched.
    /// </summary>
    private void LoadButtons()
    {
        btKick.gameObject.SetActive(detailType == UserDetailType.InBattle);
        btDelete.gameObject.SetActive(isFriend);
        btAdd.gameObject.SetActive(!isFriend);
        btBlock.gameObject.SetActive(false);
        btBattle.gameObject.SetActive(false);
        btView.gameObject.SetActive(false);
        btInvite.gameObject.SetActive(false);
        btChat.gameObject.SetActive(false);
        btReport.gameObject.SetActive(true);
    }

    private void LoadStory(string strStory)
    {
        txtStory.text = strStory;
        ShowUIStory(true);
    }

    /// <summary>
    /// Swaps the statistics and story panels. The story button hides while the story shows, and the
    /// statistics button takes its place.
    /// </summary>
    public void ShowUIStory(bool show)
    {
        statisticSlide.gameObject.SetActive(!show);
        goStatistic.SetActive(!show);
        goStory.SetActive(show);
        btStory.gameObject.SetActive(!show);
        btStatistic.gameObject.SetActive(show);
    }

    /// <summary>
    /// Drops the cached statistics and story, and shows the statistics panel instead of the story
    /// panel.
    /// </summary>
    public void ClearUI()
    {
        storyCache = null;
        sttCoNgua = null;
        sttCoUp = null;
        isFirstLoad = false;

        btAdd.gameObject.SetActive(false);
        btDelete.gameObject.SetActive(false);
        btReport.gameObject.SetActive(false);
        btBlock.gameObject.SetActive(false);
        btInvite.gameObject.SetActive(false);
        btKick.gameObject.SetActive(false);
        btChat.gameObject.SetActive(false);
        btBattle.gameObject.SetActive(false);
        btStory.gameObject.SetActive(false);
        btStatistic.gameObject.SetActive(false);

        statisticSlide.gameObject.SetActive(true);
        goStatistic.SetActive(true);
        goStory.SetActive(false);
    }

    public void SendGetUserStatistic()
    {
        // A cache hit for the current index renders at once, with no loading and no request.
        if (statisticSlide.currentIndex == 0 && sttCoNgua != null)
        {
            LoadUserStatistic(sttCoNgua);
            return;
        }
        else if (statisticSlide.currentIndex == 1 && sttCoUp != null)
        {
            LoadUserStatistic(sttCoUp);
            return;
        }
        VKLayerController.Instance.ShowLoading();
        // Slide index 0 requests type 1, and every other index requests type 2. For example, index
        // 1 sends 2.
        GameWebService.SendGetPlayerInfoRequest(userId, statisticSlide.currentIndex == 0 ? 1 : 2);
    }

    public void LoadUserStatistic(DUserStatistic sttData)
    {
        // The reply is cached under the slide index current when it arrives, not when it was
        // requested. An index other than 0 or 1 renders without being cached.
        if (statisticSlide.currentIndex == 0)
        {
            sttCoNgua = sttData;
        }
        else if (statisticSlide.currentIndex == 1)
        {
            sttCoUp = sttData;
        }

        txtTotal.text = sttData.vanchoi;
        txtTotalWin.text = sttData.vanthang;
        txtTotalDraw.text = sttData.vanhoa;
        txtTotalLose.text = sttData.Lose();
        // Formatted with one decimal, so a WinRate of 52.36 shows as "52.4%".
        txtWinRate.text = sttData.WinRate().ToString("0.0") + "%";

        // Only the first reply after ClearUI rebuilds the header, the add button and the story
        // button from sttData.uinfo. Later replies update only the elo.
        if (!isFirstLoad)
        {
            // dUser is replaced only when the short-record Init was used. A friend-based popup
            // keeps dFriend as its source.
            if (dUser != null)
            {
                dUser = sttData.uinfo;
            }
            btAdd.gameObject.SetActive(!isFriend && !sttData.uinfo.display_name.Equals(DatabaseManager._user.display_name));
            btStory.gameObject.SetActive(sttData.uinfo.IsVip());
            uiPlayerInfo.LoadUserInfo(sttData.uinfo.display_name, sttData.uinfo.gold_money, -1, -1, sttData.uinfo.avatar, sttData.uinfo.border, sttData.uinfo.IsVip());
            uiPlayerInfo.LoadElo(statisticSlide.currentIndex == 0 ? sttData.uinfo.elo : -1, statisticSlide.currentIndex == 1 ? sttData.uinfo.elo_up : -1, txtEloName);

            isFirstLoad = true;
            return;
        }
        // Later replies show the elo for the current index, with -1 passed for the other index.
        if (sttData.uinfo != null)
        {
            uiPlayerInfo.LoadElo(statisticSlide.currentIndex == 0 ? sttData.uinfo.elo : -1, statisticSlide.currentIndex == 1 ? sttData.uinfo.elo_up : -1, txtEloName);
        }
    }
}
