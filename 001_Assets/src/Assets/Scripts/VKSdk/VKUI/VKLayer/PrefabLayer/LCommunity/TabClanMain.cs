/*
 * Shows one clan's detail view: name, notice, member count, a scrolling list of its numbered
 * rooms, follow state and clan chat. OpenTab fills the view, hooks the infinite scroll's fill and
 * height callbacks, reports the player position "Clan-" plus the clan ID to SmartFox and schedules
 * a clan-info request. ReloadTab applies each new clan info and schedules the next request, so the
 * view polls every 8 seconds while it is open. Close and OnDisable cancel the pending request.
 * Close also unhooks the scroll and sets the position back to the community screen.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class TabClanMain : MonoBehaviour
{
	[Space(20), Header("===========================================================")]
	public TabLCommunityClan _tabClan;

	[Space(20)]
	public Text txtClanName;
	public Text txtDesc;
	public TMP_Text txtTableNumber;
	public TMP_Text txtMember;
	[Space(20)]
	public GameObject goBtMember;
	public GameObject goBtFolow;
	public GameObject goBtSetting;
	public GameObject goFollowed;
	public GameObject goEditDesc;
	[Space(20)]
	public GameObject goChatNotify;
	public UILGamePlayBubble uiBubble;
	[Space(20)]
	public VKInfiniteScroll _roomScroll;

	/// <summary>
	/// One entry per table, indexed 1 to max_table. It is null until LoadRooms builds it and is set
	/// back to null when max_table changes or the tab closes.
	/// </summary>
	private List<ClanRoomData> _clanRoomDatas;

	[HideInInspector]
	public DClanInfo dClanInfo;

	[HideInInspector]
	public bool isClanMaster;

	[HideInInspector]
	public bool isClanFollowed;

	/// <summary>
	/// Presence and chat key of the form "Clan-&lt;clan_id&gt;"; Close does not reset it, which
	/// OpenTab uses to tell whether the same clan is being reopened.
	/// </summary>
	private string strPosition;

	/// <summary>
	/// Row views handed out by the scroll. Rows are recycled, so each object is added once, and
	/// ReloadRoom refreshes only the active ones.
	/// </summary>
	public List<UITabClanMainItem> uiRooms = new List<UITabClanMainItem>();

	public void OnDisable()
	{
		CancelReloadClanInfo();
	}

	public void BtBackClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		_tabClan.ReOpenClanMenu();
	}

	/// <summary>
	/// Picks follow or unfollow from isClanFollowed; the response handled in LCommunity updates the
	/// state through LoadFollowed.
	/// </summary>
	public void BtFollowClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		if (!isClanFollowed)
		{
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendClanMemberFollow(dClanInfo.clan_id);
		}
		else
		{
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendClanMemberUnFollow(dClanInfo.clan_id);
		}
	}

	public void BtMemberClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		_tabClan.OpenClanMember(dClanInfo);

	}

	public void BtSettingClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		LClanInfoEdit layer = (LClanInfoEdit)VKLayerController.Instance.ShowLayer("LClanInfoEdit");
		layer.Init(dClanInfo, this);
	}

	public void BtEditNoticeClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		LClanEditNotice layer = (LClanEditNotice)VKLayerController.Instance.ShowLayer("LClanEditNotice");
		layer.Init(dClanInfo);
	}

	public void BtBuyMoreTableClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		LClanBuyTable layer = (LClanBuyTable)VKLayerController.Instance.ShowLayer("LClanBuyTable");
		layer.Init(dClanInfo, this);
	}

	public void BtJoinRoomClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		((LClanJoinRoom)VKLayerController.Instance.ShowLayer("LClanJoinRoom")).InitGoRoom();
	}

	public void BtChatClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		// The unread badge is cleared before the clan chat for strPosition is requested.
		HideChatNotify();
		SfsChessManager.Instance.SendGetChatClan(strPosition);
	}

	public void BtReloadRoomClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		HardReloadLobby();
	}

	public void BtShareClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		LShare.OpenShare("SHARE", "CLAN_GOOD", "50_PopupContents/CL_SHARE_CLAN_CONTENT", dClanInfo.clan_id, AutoActionType.CLAN);
	}

	/// <summary>
	/// The scroll subscriptions added here are removed in Close; TabLCommunityClan.OpenClanMain
	/// skips this call while the view is active.
	/// </summary>
	public void OpenTab(DClanInfo dClanInfo)
	{
		this.dClanInfo = dClanInfo;

		_roomScroll.OnFill += OnFillItem;
		_roomScroll.OnHeight += OnHeightItem;

		// The player is master when the clan's userid matches the logged-in user; masters get edit
		// and setting buttons, and everyone else gets the follow button.
		isClanMaster = dClanInfo.userid.Equals(DatabaseManager._user.userid);
		isClanFollowed = _tabClan.IsClanFollowed(dClanInfo.clan_id);

		txtClanName.text = dClanInfo.clan_name + " | " + dClanInfo.code;
		txtTableNumber.text = dClanInfo.max_table;
		txtMember.text = dClanInfo.number_member;

		goBtFolow.SetActive(!isClanMaster);
		goFollowed.SetActive(isClanFollowed);
		goEditDesc.SetActive(isClanMaster);
		goBtSetting.SetActive(isClanMaster);
		// Moves the member button into the slot of whichever button is hidden: the follow slot for
		// a master, the setting slot for others.
		goBtMember.transform.localPosition = isClanMaster ? goBtFolow.transform.localPosition : goBtSetting.transform.localPosition;

		LoadDesc(dClanInfo.noti_in);
		gameObject.SetActive(true);

		LoadRooms();

		string newPosition = "Clan-" + dClanInfo.clan_id;
		// The chat badge is hidden only when a different clan is opened, so reopening the same
		// clan keeps its unread badge.
		if (string.IsNullOrEmpty(strPosition) || !newPosition.Equals(strPosition))
		{
			HideChatNotify();
		}
		strPosition = newPosition;
		SfsUpdatePosition();

		SendReloadClanInfo();
	}

	/// <summary>
	/// The next poll is scheduled first. Only changed fields are redrawn, compared against the old
	/// dClanInfo ignoring case, so dClanInfo must be replaced only after the comparisons. For
	/// example, max_table going from "5" to "6" clears the rows, nulls the list and rebuilds six
	/// rooms. Otherwise room configs are refreshed in place.
	/// </summary>
	public void ReloadTab(DClanInfo dClanInfoNew)
	{
		SendReloadClanInfo();
		if (!string.Equals(dClanInfo.noti_in, dClanInfoNew.noti_in, System.StringComparison.OrdinalIgnoreCase))
		{
			LoadDesc(dClanInfoNew.noti_in);
		}
		if (!string.Equals(dClanInfo.number_member, dClanInfoNew.number_member, System.StringComparison.OrdinalIgnoreCase))
		{
			txtMember.text = dClanInfoNew.number_member;
		}
		if (!string.Equals(dClanInfo.max_table, dClanInfoNew.max_table, System.StringComparison.OrdinalIgnoreCase))
		{
			dClanInfo = dClanInfoNew;
			txtTableNumber.text = dClanInfo.max_table;
			ClearUI();
			_clanRoomDatas = null;
			LoadRooms();
			return;
		}

		dClanInfo = dClanInfoNew;
		ReloadRoom();
	}

	public void LoadDesc(string strNoti)
	{
		// A null or empty notice shows as empty text.
		txtDesc.text = string.IsNullOrEmpty(strNoti) ? "" : strNoti;
	}

	public void LoadFollowed(bool isFollowed)
	{
		isClanFollowed = isFollowed;
		goFollowed.SetActive(isClanFollowed);
	}

	/// <summary>
	/// Empties _clanRoomDatas but leaves it non-null, so LoadRooms reuses the empty list unless the
	/// caller also sets it to null, as ReloadTab and Close do.
	/// </summary>
	public void ClearUI()
	{
		_roomScroll.RecycleAll();
		uiRooms.Clear();

		if (_clanRoomDatas != null)
			_clanRoomDatas.Clear();
	}

	public void Close()
	{
		CancelReloadClanInfo();
		_roomScroll.OnFill -= OnFillItem;
		_roomScroll.OnHeight -= OnHeightItem;

		ClearUI();
		_clanRoomDatas = null;
		gameObject.SetActive(false);

		// Resets the invite filter to "LLobby" and the player position to the community screen.
		LInvite._positionFillter = "LLobby";
		SfsChessManager.Instance.UpdateUserPosition("LCommunity");
	}

	public void SfsUpdatePosition()
	{
		LInvite._positionFillter = strPosition;
		SfsChessManager.Instance.UpdateUserPosition(strPosition);
	}

	public void LoadRooms()
	{
		if (_clanRoomDatas == null)
		{
			_clanRoomDatas = new List<ClanRoomData>();

			// int.TryParse writes 0 when max_table does not parse, so then no rooms are built and
			// the scroll is not initialised. With clan_id "42" and max_table "3", the rooms are
			// clan42_1, clan42_2 and clan42_3 with indexes 1 to 3.
			int maxTable = 5;
			int.TryParse(dClanInfo.max_table, out maxTable);
			for (int i = 1; i <= maxTable; i++)
			{
				_clanRoomDatas.Add(
					new ClanRoomData()
					{
						roomName = "clan" + dClanInfo.clan_id + "_" + (i),
						index = i,
						clanRoom = dClanInfo.GetRoomConfigById(i)
					});
			}
		}

		if (_clanRoomDatas != null && _clanRoomDatas.Count > 0)
		{
			_roomScroll.InitData(_clanRoomDatas.Count);
		}
	}

	/// <summary>
	/// Requires _clanRoomDatas to be built already, since it is enumerated without a null check. It
	/// takes each room's config from the new dClanInfo, then has visible rows reload their SmartFox
	/// room state.
	/// </summary>
	public void ReloadRoom()
	{
		foreach (ClanRoomData item in _clanRoomDatas)
		{
			item.clanRoom = dClanInfo.GetRoomConfigById(item.index);
		}

		foreach (UITabClanMainItem item in uiRooms)
		{
			if (item.gameObject.activeSelf)
			{
				item.LoadSfsRoom();
			}
		}
	}

	/// <summary>
	/// index is the zero-based scroll position, so row 0 shows the room with index 1.
	/// </summary>
	private void OnFillItem(int index, GameObject item)
	{
		UITabClanMainItem uiLobbyItem = item.GetComponent<UITabClanMainItem>();
		if (!uiRooms.Contains(uiLobbyItem))
		{
			uiRooms.Add(uiLobbyItem);
		}

		uiLobbyItem.LoadItem(_clanRoomDatas[index], this);
	}

	/// <summary>
	/// Every room row has the same 130-unit height.
	/// </summary>
	private int OnHeightItem(int index)
	{
		return 130;
	}

	/// <summary>
	/// Updates presence, requests clan info at once and restarts the 8-second timer, so the poll
	/// does not fire right after the manual reload.
	/// </summary>
	public void HardReloadLobby()
	{
		SfsUpdatePosition();
		GameWebService.SendClanInfo(dClanInfo.clan_id);
		SendReloadClanInfo();
	}

	public void SendReloadClanInfo()
	{
		// Cancelling first keeps a single delayed request pending. LeanTween.cancel on this
		// gameObject also stops any other tween attached to it.
		CancelReloadClanInfo();
		LeanTween.delayedCall(gameObject, 8f, () =>
		{
			GameWebService.SendClanInfo(dClanInfo.clan_id);
		});
	}

	public void CancelReloadClanInfo()
	{
		LeanTween.cancel(gameObject);
	}

	/// <summary>
	/// roomId is parsed as a table number; an unparsable ID becomes 0, which matches no room
	/// because indexes start at 1. It returns null before the rooms are built.
	/// </summary>
	public ClanRoomData FindClanRoomDataById(string roomId)
	{
		int rid = -1;
		int.TryParse(roomId, out rid);
		if (_clanRoomDatas != null)
			return _clanRoomDatas.FirstOrDefault(a => a.index == rid);

		return null;
	}

	public void ShowChatNotify()
	{
		goChatNotify.SetActive(true);
	}

	public void HideChatNotify()
	{
		goChatNotify.SetActive(false);
	}

	public void OpenChat(SmartFoxClientAPI.Data.SfsListMessage sfsListMsg)
	{
		// Opens the chat layer only while this view is visible and no chat layer exists, so a
		// second history reply does not open another one.
		if (gameObject.activeSelf && VKLayerController.Instance.GetLayer<LChat>() == null)
		{
			((LChat)VKLayerController.Instance.ShowLayer("LChat")).LoadMessage(ChatUIPosition.INCLAN, sfsListMsg.messages, false, strPosition, isClanMaster);
		}
	}

	public void AddChat(SmartFoxClientAPI.Data.SfsMessage sfsMsg)
	{
		// A null message is ignored. With the chat layer open the message is appended; otherwise
		// the badge and bubble preview show it.
		if (sfsMsg != null)
		{
			LChat lChat = VKLayerController.Instance.GetLayer<LChat>();
			if (lChat != null)
			{
				lChat.AddMessage(sfsMsg);
			}
			else
			{
				ShowChatNotify();
				uiBubble.LoadMessage(sfsMsg);
			}
		}
	}
}


/// <summary>
/// One clan table: index is its 1-based number and roomName is "clan&lt;clan_id&gt;_&lt;index&gt;".
/// </summary>
public class ClanRoomData
{
	public int index;
	public string roomName;
	public DClanRoomConfig clanRoom;

	public bool HasPass()
	{
		// True only when a config exists and its password is non-empty.
		return clanRoom != null && !string.IsNullOrEmpty(clanRoom.roomPass);
	}
}
