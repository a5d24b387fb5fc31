/*
 * Friends panel with four sub-tabs, selected by tabSlide.currentIndex. Tab 0 lists friends, tab 1
 * searches users, tab 2 shows incoming invites with accept/reject controls, and tab 3 lists
 * Facebook friends. Tab switches and Init send list requests; results come back through the
 * LoadData overloads. LoadData fills either friendItems or userItems and restarts the infinite
 * scroll, which calls OnFillItem for each visible row. Row buttons call back into this class,
 * which records the pending row in indexCache and uiItemSelected and then sends a web request. The
 * matching *Success method later uses that index to update or remove the row. Accept-all and
 * reject-all form a chain: each success sends the next request for item 0 until the list is empty.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sfs2X.Entities;
using Sfs2X.Entities.Variables;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

public class TabLCommunityFriend : MonoBehaviour
{
    [Space(20f)]
    [Header("===========================================================")]
    public VKButtonSlide tabSlide;

    [Space(20f)]
    public VKInfiniteScroll vkInfiniteScroll;

    [Space(20f)]
    public RectTransform rectFriendContent;

    [Space(20f)]
    public InputField inpSearch;
    [Space(20f)]
    public GameObject goFriendSearch;
    public List<GameObject> goFriendInvites;

    [Space(20f)]
    [Header("Find Friend Facebook")]
    public GameObject goBtTabFacebookFriend;
    public GameObject goBtLoginFacebook;

    [Space(20f)]
    public TMP_Text txtNotify;

    [Space(20f)]
    public Color[] cBackgrounds;

    [Space(20f)]
    public float offsetTopNormal;
    public float offsetTopSearch;

    /// <summary>
    /// Row whose delete or invite request is pending; cleared once the matching success handler
    /// runs.
    /// </summary>
    [HideInInspector]
    private UITabFriendItem uiItemSelected;
    /// <summary>
    /// Index into friendItems of the row with a pending request, or -1 when none;
    /// AcceptFriendSuccess and DeleteFriendSuccess index the list with it.
    /// </summary>
    private int indexCache;

    private DFriendList dFriendList;
    /// <summary>
    /// Rows for tabs 0 and 2. userItems holds search results. Each LoadData overload clears the
    /// other list, so only one holds items at a time.
    /// </summary>
    private List<DFriendItem> friendItems;

    private List<DUserInfoShort> userItems;

    public UIQRCodeScanner uiQRCodeScanner;

    /// <summary>
    /// Set while an accept-all or reject-all chain runs; AcceptFriendSuccess reads them to send the
    /// next request.
    /// </summary>
    private bool isAcceptAll;
    private bool isCancelAll;
    /// <summary>
    /// Records whether the last SendFriendAcceptRequest was an accept, so only accepts add a buddy
    /// on success.
    /// </summary>
    private bool isAcceptRequest;

    public void Start()
    {
        // The scroll pulls row content and heights through these callbacks, so they must be hooked
        // before any InitData call.
        vkInfiniteScroll.OnFill += OnFillItem;
        vkInfiniteScroll.OnHeight += OnHeightItem;
    }

    public void OnTabChange()
    {
        switch (tabSlide.currentIndex)
        {
            // Tabs 0 and 2 ask for different lists (argument 1 versus 0). Tab 1 waits for the
            // search button, and tab 3 is loaded by LoadUI.
            case 0:
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendFriendListRequest(1);
                break;
            case 2:
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendFriendListRequest(0);
                break;
            case 3:

                break;
        }

        // The request above is already sent; clearing now removes the old rows before its reply
        // reaches LoadData.
        ClearUI();
        LoadUI();
        VKAudioController.Instance.PlaySound("tabclick_1", false);
    }

    public void BtSearchClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Whitespace-only input is trimmed to empty and rejected before any request is sent.
        string pSearch = inpSearch.text.Trim();
        if (string.IsNullOrEmpty(pSearch))
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/FR_FIND_MINCHAR",
                VKNotifyController.TypeNotify.Normal);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendSearchUserRequest(pSearch);
    }

    public void BtAcceptAllClickListener()
    {
        if (this.friendItems == null || this.friendItems.Count <= 0)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/FR_INVITE_EMPTY",
                   VKNotifyController.TypeNotify.Normal);
        }
        else
        {
            LPopup.OpenPopup("ACCEPT_ALL", "50_PopupContents/FR_ACCEPTALL_CONFIRM", (isOk) =>
            {
                if (isOk)
                {
                    this.isAcceptAll = true;
                    // Only the first invite is sent here; AcceptFriendSuccess sends each following
                    // one.
                    this.AcceptInvitation(0, this.friendItems[0].id);
                }
            });
        }
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtCancelAllClickListener()
    {
        if (this.friendItems == null || this.friendItems.Count <= 0)
        {
            VKNotifyController.Instance.AddNotify("50_PopupContents/FR_INVITE_EMPTY",
                   VKNotifyController.TypeNotify.Normal);
        }
        else
        {
            LPopup.OpenPopup("REJECT_ALL", "50_PopupContents/FR_REJECTALL_CONFIRM", (isOk) =>
            {
                if (isOk)
                {
                    this.isCancelAll = true;
                    this.CancelInvitation(0, this.friendItems[0].id);
                }
            });
        }
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtLoginFacebookClickListener()
    {
        VKFacebookManager.Instance.FBlogin();
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    public void BtQRCodeClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1", false);

        // The scanner prefab is loaded and instantiated on every click. The reference is kept so
        // Close can close the latest instance.
        var uiQrcode = Resources.Load("UI/Others/UIQRCodeScaner") as GameObject;
        if (uiQrcode != null)
        {
            uiQrcode = Instantiate(uiQrcode);
            if (uiQrcode != null)
            {
                this.uiQRCodeScanner = uiQrcode.GetComponent<UIQRCodeScanner>();
            }
        }
    }

    private void OnFillItem(int index, GameObject item)
    {
        // friendItems is checked first; because LoadData empties the other list, the row is filled
        // from whichever list has data. On tab 0 rows count as friends; on tab 2 they count as
        // invites.
        if (this.friendItems != null && this.friendItems.Count > index)
        {
            item.GetComponent<UITabFriendItem>().LoadItem(this.friendItems[index], this, this.cBackgrounds, (this.tabSlide.currentIndex == 0), index);
        }
        else if (this.userItems != null && this.userItems.Count > index)
        {
            var dData = this.userItems[index];
            // Search rows ask the local database whether the user is already a friend; the item
            // uses this to hide its invite button.
            item.GetComponent<UITabFriendItem>().LoadItem(dData, this, this.cBackgrounds, DatabaseManager.Instance.CheckIsFriend(dData.userid), index);
        }

    }

    /// <summary>
    /// Every row has the same fixed height of 120.
    /// </summary>
    private int OnHeightItem(int index)
    {
        return 120;
    }

    public void OnFacebookResult(VKFacebookManager.FacebookAction action, bool success)
    {
        switch (action)
        {
            case VKFacebookManager.FacebookAction.Login:
                if (success)
                {
                    // Login success only shows loading; the request is sent once a later GetMyData
                    // or GetFriend result arrives.
                    VKLayerController.Instance.ShowLoading();
                }
                else
                {
                    this.FacebookLinkFail();
                }
                break;
            case VKFacebookManager.FacebookAction.GetAvatar:

                break;
            case VKFacebookManager.FacebookAction.GetFriend:
                VKLayerController.Instance.HideLoading();
                // The login button is hidden before success is checked, so it stays hidden on
                // failure too.
                this.FacebookLinkSuccess();
                if (success)
                {
                    List<FBFriend> friends = VKFacebookManager.Instance.myFriends;
                    if (friends != null && friends.Count > 0)
                    {
                        // All Facebook ids are sent in one search; the matches arrive through
                        // LoadData(List<DUserInfoShort>).
                        List<string> fbIds = VKFacebookManager.Instance.myFriends.Select(a => a.id).ToList();
                        VKLayerController.Instance.ShowLoading();
                        GameWebService.SendSearchUserRequest(fbIds);
                    }
                    else
                    {
                        this.ShowNotify("50_PopupContents/FR_FACEBOOK_EMPTY");
                    }
                }
                else
                {
                    LPopup.OpenPopup("FRIEND_FACEBOOK", "50_PopupContents/FB_GETFRIENDS_FAIL");
                }

                break;
            case VKFacebookManager.FacebookAction.GetMyData:
                if (success)
                {
                    VKLayerController.Instance.ShowLoading();
                    // The Facebook access token is sent to link the account on the game server.
                    GameWebService.SendLinkFacebookRequest(true, VKFacebookManager.Instance.accessToken);
                }
                else
                {
                    VKLayerController.Instance.HideLoading();
                    this.FacebookLinkFail();
                }
                break;
            case VKFacebookManager.FacebookAction.Logout:

                break;
        }
    }

    public void Init(int index)
    {
        this.ClearUI();
        this.gameObject.SetActive(true);
        // The Facebook tab button is hidden on every Init.
        this.goBtTabFacebookFriend.SetActive(false);

        StartCoroutine(this.WaitLoadFirst(index));

    }

    IEnumerator WaitLoadFirst(int index)
    {
        // tabSlide.Init and the first request run only after the frame in which the panel was
        // activated ends.
        yield return new WaitForEndOfFrame();
        this.tabSlide.Init(index);

        this.LoadUI();
        // Index 0 requests list 1, and index 2 or 3 requests list 0. Index 1 (search) sends
        // nothing.
        if (index != 1)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendFriendListRequest(index == 0 ? 1 : 0);
        }
    }

    public void LoadUI()
    {
        this.goFriendSearch.SetActive(this.tabSlide.currentIndex == 1);
        // Only the search tab moves the content's top edge to offsetTopSearch; all other tabs use
        // offsetTopNormal.
        this.rectFriendContent.offsetMax = new Vector2(this.rectFriendContent.offsetMax.x, this.tabSlide.currentIndex == 1 ? this.offsetTopSearch : this.offsetTopNormal);
        this.goFriendInvites.ForEach(a =>
        {
            a.SetActive(this.tabSlide.currentIndex == 2);
        });

        switch (this.tabSlide.currentIndex)
        {
            case 3:
                // If already logged in, the friend fetch result arrives in OnFacebookResult as
                // GetFriend. Otherwise only the login button is shown.
                if (VKFacebookManager.Instance.IsLoggedIn())
                {
                    this.goBtLoginFacebook.SetActive(false);
                    VKLayerController.Instance.ShowLoading();
                    VKFacebookManager.Instance.FBGetFriends();
                }
                else
                {
                    this.goBtLoginFacebook.SetActive(true);
                }
                break;
        }
    }

    /// <summary>
    /// dFriends must not be null. The list is kept by reference, so later RemoveAt calls also
    /// change the caller's list.
    /// </summary>
    public void LoadData(List<DFriendItem> dFriends)
    {
        this.vkInfiniteScroll.RecycleAll();
        if (this.userItems != null)
        {
            this.userItems.Clear();
        }
        this.friendItems = dFriends;
        if (friendItems.Count > 0)
        {
            // An empty key hides the notice text.
            this.ShowNotify("");
            vkInfiniteScroll.InitData(friendItems.Count);
        }
        else
        {
            // An empty list shows FR_LIST_EMPTY on tab 0 and FR_INVITE_EMPTY on every other tab.
            if(this.tabSlide.currentIndex == 0)
            {
                this.ShowNotify("50_PopupContents/FR_LIST_EMPTY");
            }
            else
            {
                this.ShowNotify("50_PopupContents/FR_INVITE_EMPTY");
            }
        }
    }

    /// <summary>
    /// Search results replace any friend rows; dUsers must not be null.
    /// </summary>
    public void LoadData(List<DUserInfoShort> dUsers)
    {
        this.vkInfiniteScroll.RecycleAll();
        if (this.friendItems != null)
        {
            this.friendItems.Clear();
        }
        this.userItems = dUsers;
        if (dUsers.Count > 0)
        {
            this.ShowNotify("");
            this.vkInfiniteScroll.InitData(this.userItems.Count);
        }
        else
        {
            this.ShowNotify("50_PopupContents/FR_FIND_EMPTY");
        }
    }

    public void ShowNotify(string strNotify)
    {
        // Non-empty values are translation keys, not display text.
        if (string.IsNullOrEmpty(strNotify))
        {
            this.txtNotify.gameObject.SetActive(false);
        }
        else
        {
            this.txtNotify.gameObject.SetActive(true);
            this.txtNotify.text = VKLanguage.GetI2LanguageTranslation(strNotify);
        }
    }

    public void ClearUI()
    {
        // Resets the pending index and bulk flags and hides rows; friendItems and userItems keep
        // their contents.
        this.indexCache = -1;
        this.goFriendSearch.SetActive(false);
        this.goFriendInvites.ForEach(a =>
        {
            a.SetActive(false);
        });
        this.goBtLoginFacebook.SetActive(false);
        this.txtNotify.gameObject.SetActive(false);
        this.vkInfiniteScroll.RecycleAll();
        this.inpSearch.text = "";
        this.rectFriendContent.offsetMax = new Vector2(this.rectFriendContent.offsetMax.x, this.offsetTopNormal);
        this.isAcceptAll = false;
        this.isCancelAll = false;
    }

    /// <summary>
    /// Besides hiding the panel, closes the QR scanner opened from it, if one is referenced.
    /// </summary>
    public void Close()
    {
        ClearUI();
        gameObject.SetActive(false);
        if (this.uiQRCodeScanner != null)
        {
            this.uiQRCodeScanner.Close();
        }
    }

    public void FacebookLinkFail()
    {
        LPopup.OpenPopup("LINK", "50_PopupContents/FB_LINK_FAIL");
    }

    public void FacebookLinkSuccess()
    {
        this.goBtLoginFacebook.SetActive(false);
    }

    public void DeleteFriend(UITabFriendItem uiItem)
    {
        this.uiItemSelected = uiItem;
        this.indexCache = uiItem.index;
        // The confirm text wraps the friend's name in brackets coloured green. On OK the delete
        // request is sent, and DeleteFriendSuccess later removes the row at indexCache.
        LPopup.OpenPopup("REMOVE_FRIEND", string.Format(VKLanguage.GetI2LanguageTranslation("50_PopupContents/FR_REMOVE_CONFIRM"), VKCommon.FillColorString("[" + uiItem.dFriendData.f_displayname + "]", VKCommon.HEX_GREEN)), "REMOVE", "NO", (isOk) =>
        {
            if (isOk)
            {
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendFriendDeleteRequest(uiItem.dFriendData.friend_id);
            }
        });
    }

    public void AcceptInvitation(int index, string friendId)
    {
        this.indexCache = index;
        VKLayerController.Instance.ShowLoading();
        this.isAcceptRequest = true;
        // Accept and reject use the same request, told apart by "1" or "0". friendId is the invite
        // record id, not the friend's user id.
        GameWebService.SendFriendAcceptRequest("1", friendId);
    }

    public void CancelInvitation(int index, string friendId)
    {
        this.indexCache = index;
        VKLayerController.Instance.ShowLoading();
        this.isAcceptRequest = false;
        GameWebService.SendFriendAcceptRequest("0", friendId);
    }

    public void SendInvitation(UITabFriendItem uiItem)
    {
        this.uiItemSelected = uiItem;
        this.indexCache = uiItem.index;
        VKLayerController.Instance.ShowLoading();
        // The invite is addressed by display name and carries a translated message.
        GameWebService.SendFriendAddRequest(uiItem.dUserData.display_name, VKLanguage.GetI2LanguageTranslation("50_PopupContents/FR_INVITE_MESSAGE"));
    }

    public void ItemFriendSelect(UITabFriendItem uiItem)
    {
        this.uiItemSelected = uiItem;
        this.indexCache = uiItem.index;

        var uiUserDetail = (LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail");
        // Tab 1 passes the searched user's data; tabs 0 and 2 pass the friend record, with the
        // last flag true only on tab 0. On any other tab, the layer is shown without Init.
        switch (this.tabSlide.currentIndex)
        {
            case 0:
                uiUserDetail.Init(uiItem.dFriendData, LUserDetail.UserDetailType.Normal, true);
                break;
            case 1:
                uiUserDetail.Init(uiItem.dUserData, LUserDetail.UserDetailType.Normal, false);
                break;
            case 2:
                uiUserDetail.Init(uiItem.dFriendData, LUserDetail.UserDetailType.Normal, false);
                break;
        }

    }

    /// <summary>
    /// Must run while indexCache still points at the accepted or rejected row. With three invites
    /// and accept-all, item 0 is removed, two remain and item 0 is requested. This repeats until
    /// none remain; then the success notice shows and both flags reset.
    /// </summary>
    public void AcceptFriendSuccess()
    {
        if (this.isAcceptRequest)
        {
            SfsChessManager.Instance.AddBuddy(this.friendItems[indexCache].friend_id);
        }
        this.vkInfiniteScroll.Recycle(indexCache);
        this.friendItems.RemoveAt(indexCache);
        if (this.uiItemSelected != null)
        {
            this.uiItemSelected = null;
        }
        if (this.isAcceptAll || this.isCancelAll)
        {
            if (this.friendItems.Count <= 0)
            {
                VKNotifyController.Instance.AddNotify("50_PopupContents/" + (this.isAcceptAll ? "FR_ACCEPTALL_SUCCESS" : "FR_REJECTALL_SUCCESS"),
                       VKNotifyController.TypeNotify.Success);
                this.isAcceptAll = false;
                this.isCancelAll = false;
            }
            else
            {
                if(this.isAcceptAll)
                {
                    this.AcceptInvitation(0, this.friendItems[0].id);
                }
                else if (this.isCancelAll)
                {
                    this.CancelInvitation(0, this.friendItems[0].id);
                }
            }
        }
    }

    public void DeleteFriendSuccess()
    {
        // The buddy is removed before RemoveAt, while indexCache still points at the deleted
        // friend.
        SfsChessManager.Instance.RemoveBuddy(this.friendItems[indexCache].friend_id);
        this.vkInfiniteScroll.Recycle(indexCache);
        this.friendItems.RemoveAt(indexCache);
        if (this.uiItemSelected != null)
        {
            this.uiItemSelected = null;
        }
    }

    public void SendInviteRequestSuccess()
    {
        if (this.uiItemSelected != null)
        {
            // Scroll rows are reused and LoadItem rewrites their index. The invite button is
            // hidden only if this row object still shows the invited user.
            if (this.indexCache == this.uiItemSelected.index)
            {
                this.uiItemSelected.goBtInvite.SetActive(false);
                this.uiItemSelected = null;
                this.indexCache = -1;
            }
        }
    }

}
