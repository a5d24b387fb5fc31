/*
 * Community screen layer that holds a clan tab and a friend tab, switches between them through a
 * slide control, and sends each web-service response, chosen by its code string, to the tab that
 * owns the result. ShowLayer subscribes the response handler and the Facebook result callback, and
 * HideLayer unsubscribes them, so the two calls must stay paired. Most response branches hide the
 * loading indicator shown when the request was sent, then act only on an OK status. A clan ID
 * stored in the static _cacheClanID makes the clan tab open that clan directly; once its info
 * arrives, a follow request is sent and the cache is cleared.
 */
using System.Collections.Generic;
using LitJson;
using SmartFoxClientAPI.Data;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LCommunity : VKLayer
{
	/// <summary>
	/// When non-empty, TabLCommunityClan.Init requests this clan's info instead of opening the
	/// menu. The clanInfo branch below then follows the clan and resets this to null, so the follow
	/// is sent once.
	/// </summary>
	public static string _cacheClanID;

	[Space(20), Header("===========================================================")]
	public TabLCommunityFriend tabFriend;

	public TabLCommunityClan tabClan;

	[Space(20)]
	public VKButtonSlide tabSlide;

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		MenuBarController.Instance.ShowMenu(this);
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
		// Removed again in HideLayer; a second ShowLayer without HideLayer would deliver each
		// Facebook result to the friend tab twice.
		VKFacebookManager.Instance.OnFacebookResult += tabFriend.OnFacebookResult;

		VKLayerController.Instance.RemoveLayerGame();
		// When the SmartFox connection is down, the game starts waiting to go back to the lobby.
		if (!SfsChessManager.Instance.IsConnected())
		{
			ThisGameManager.Instance.StartWaitGoLobby();
		}
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer();
		MenuBarController.Instance.ShowMenu(this);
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
		// Closes whichever tab is open before the listeners are removed, so tabs drop their scroll
		// callbacks and reset the player position.
		ClearUI();
		VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
		VKFacebookManager.Instance.OnFacebookResult -= tabFriend.OnFacebookResult;

		VKLayerController.Instance.RemoveLayerGame();
	}

	/// <summary>
	/// Driven by the slide control: index 0 opens the clan tab and 1 the friend tab. Any other
	/// index opens nothing but still plays the click sound.
	/// </summary>
	public void OnTabChange()
	{
		switch (tabSlide.currentIndex)
		{
			case 0: // tab clan
				OpenTabClan();
				break;
			case 1: // tab friend
				OpenTabFriend();
				break;
		}

		VKAudioController.Instance.PlaySound("tabclick_1");
	}

	/// <summary>
	/// Codes not listed here are ignored. The status arrives as an int and is cast to
	/// VKWebServiceStatus before comparing.
	/// </summary>
	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
	{
		VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
		switch (code)
		{
			case "friendList":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					// Reads the shared DatabaseManager._friends list rather than parsing data, so
					// that list must already be filled when this response is handled.
					tabFriend.LoadData(DatabaseManager._friends);
				}
			}
				break;
			case "userSearch":
			case "userFbSearch":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					// Search results come in data as a JSON user list and replace the friend tab's
					// contents.
					List<DUserInfoShort> friends = LitJson.JsonMapper.ToObject<List<DUserInfoShort>>(data);
					tabFriend.LoadData(friends);
				}
			}
				break;
			case "friendDelete":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					tabFriend.DeleteFriendSuccess();
					VKNotifyController.Instance.AddNotify("50_PopupContents/FR_REMOVE_SUCCESS", VKNotifyController.TypeNotify.Success);
				}
			}
				break;
			case "friendAdd":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					VKNotifyController.Instance.AddNotify("50_PopupContents/FR_INVITE_SUCCESS", VKNotifyController.TypeNotify.Success);
					VKAnalytics.TrackFirst("first_friend_add");
				}
				// Runs whatever the status, unlike the other branches, so the friend tab always
				// learns that the invite request has ended.
				tabFriend.SendInviteRequestSuccess();
			}
				break;
			case "friendAccept":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					tabFriend.AcceptFriendSuccess();
					VKAnalytics.TrackFirst("first_friend_accept");
				}
			}
				break;
			case "linkFb":
			{
				// On success the loader stays up while the Facebook friend list is fetched; on
				// failure the loader is hidden and Facebook is logged out.
				if (status == VKWebServiceStatus.OK)
				{
					DatabaseManager.Instance.UpdateUserLinkFacebook(VKFacebookManager.Instance.GetUserId());
					VKFacebookManager.Instance.FBGetFriends();
				}
				else
				{
					VKLayerController.Instance.HideLoading();
					VKFacebookManager.Instance.FBlogout();
				}
			}
				break;
			case "clanList":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					tabClan.HandleClanListResponse(data);
				}
			}
				break;
			case "clanInfo":
			{
				// The loader is hidden only when the main view is closed, that is, when this
				// response opens a clan; an open main view treats the response as a periodic
				// refresh.
				if (!tabClan.tabClanMain.gameObject.activeSelf)
					VKLayerController.Instance.HideLoading();

				if (status == VKWebServiceStatus.OK)
				{
					DClanInfo dClanInfo = LitJson.JsonMapper.ToObject<DClanInfo>(data);
					if (tabClan.tabClanMain.gameObject.activeSelf)
					{
						tabClan.tabClanMain.ReloadTab(dClanInfo);
					}
					else
					{
						tabClan.OpenClanMain(dClanInfo);
					}

					// Follows the clan opened through _cacheClanID on its first info response;
					// clearing the ID stops later refreshes from following again.
					if (!string.IsNullOrEmpty(_cacheClanID))
					{
						VKLayerController.Instance.ShowLoading();
						GameWebService.SendClanMemberFollow(dClanInfo.clan_id);
						_cacheClanID = null;
					}
				}
			}
				break;
			case "clanMemberList":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					DClanMemberList dClanMemberList = LitJson.JsonMapper.ToObject<DClanMemberList>(data);
					tabClan.tabClanMember.LoadMember(dClanMemberList);
				}
			}
				break;
			case "clanMemberDel":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					VKNotifyController.Instance.AddNotify("1_CLAN/CL_MEMBER_DEL_SUCCESS", VKNotifyController.TypeNotify.Success);
					tabClan.tabClanMember.DelMemberSuccess();
				}
			}
				break;
			
			case "clanMemberFollow":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					VKNotifyController.Instance.AddNotify("1_CLAN/CL_FOLLOW_SUCCESS", VKNotifyController.TypeNotify.Success);
					tabClan.tabClanMain.LoadFollowed(true);
					// The clan ID is taken from the clan shown in the main view, not from the
					// response; AddClanFollowed copies that clan from the search list into the
					// joined list.
					tabClan.AddClanFollowed(tabClan.tabClanMain.dClanInfo.clan_id);
				}
			}
				break;

			case "clanMemberUnFollow":
			{
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK)
				{
					VKNotifyController.Instance.AddNotify("1_CLAN/CL_UNFOLLOW_SUCCESS", VKNotifyController.TypeNotify.Success);
					tabClan.tabClanMain.LoadFollowed(false);
					tabClan.RemoveClanFollowed(tabClan.tabClanMain.dClanInfo.clan_id);
				}
			}
				break;
		}
	}

	/// <summary>
	/// Does nothing if the friend tab is already visible. Otherwise it closes the clan tab, moves
	/// the slide to index 1 only when it is elsewhere, and passes index on to the friend tab.
	/// </summary>
	public void OpenTabFriend(int index = 0)
	{
		if (tabFriend.gameObject.activeSelf)
			return;

		ClearUI();

		if (tabSlide.currentIndex != 1)
			tabSlide.Init(1);
		tabFriend.Init(index);
	}

	public void OpenTabClan()
	{
		if (tabClan.gameObject.activeSelf)
			return;

		ClearUI();

		if (tabSlide.currentIndex != 0)
			tabSlide.Init(0);
		tabClan.Init();
	}

	/// <summary>
	/// Closes each tab that is active; with both closed it does nothing.
	/// </summary>
	public void ClearUI()
	{
		if (tabFriend.gameObject.activeSelf)
			tabFriend.Close();

		if (tabClan.gameObject.activeSelf)
			tabClan.Close();
	}

	/// <summary>
	/// Acts only when both the clan tab and its main view are visible, so it can be called at any
	/// time.
	/// </summary>
	public void HardReloadLobby()
	{
		if (tabClan.gameObject.activeSelf && tabClan.tabClanMain.gameObject.activeSelf)
			tabClan.tabClanMain.HardReloadLobby();
	}

	public void MakeNewClan()
	{
		//reload menu clan
		tabClan.tabClanMenu.ReloadMyClan();
	}
}
