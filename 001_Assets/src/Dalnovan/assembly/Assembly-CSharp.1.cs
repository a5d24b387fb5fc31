using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UITabClanMainItem : MonoBehaviour
{
	public UIPlayerInfo uiPlayer1;
	public UIPlayerInfo uiPlayer2;
	public TMPro.TMP_Text txtRoom;
	public GameObject goBtInfo;
	public GameObject goBtEdit;
	public GameObject goBtSetting;
	public GameObject goViewer;
	public TMPro.TMP_Text txtViewer;
	public List<GameObject> goLocks;
	public ClanRoomData clanRoomData;
	public TabClanMain tabClanMain;
	public SfsRoom sfsRoom;
	public bool isLock;

	public void LoadItem(ClanRoomData roomData, TabClanMain tab)
	{
		clanRoomData = roomData;
		tabClanMain = tab;
		txtRoom.text = roomData.index.ToString();
		LoadSfsRoom();
	}

	public void LoadSfsRoom()
	{
		goBtInfo.SetActive(!tabClanMain.isClanMaster && clanRoomData.clanRoom != null);
		goBtSetting.SetActive(tabClanMain.isClanMaster && clanRoomData.clanRoom == null);
		goBtEdit.SetActive(tabClanMain.isClanMaster && clanRoomData.clanRoom != null);
		isLock = clanRoomData.HasPass();
		goLocks.ForEach(delegate(GameObject a)
		{
			a.SetActive(isLock);
		});
		Sfs2X.Entities.Room roomByName = SfsChessManager.Instance.GetRoomByName(clanRoomData.roomName);
		sfsRoom = null;
		if (roomByName != null)
		{
			goBtInfo.SetActive(!tabClanMain.isClanMaster);
			sfsRoom = new SfsRoom(roomByName);
			txtViewer.text = sfsRoom.room.SpectatorCount.ToString();
			goViewer.SetActive(value: true);
			if (sfsRoom.sfsRoomDetail.player1 != null)
			{
				uiPlayer1.LoadUserInfo(sfsRoom.sfsRoomDetail.player1.displayName, 0L, sfsRoom.sfsRoomDetail.isCoUp ? (-1) : sfsRoom.sfsRoomDetail.player1.eloCoNgua, sfsRoom.sfsRoomDetail.isCoUp ? sfsRoom.sfsRoomDetail.player1.eloCoUp : (-1), sfsRoom.sfsRoomDetail.player1.avatar, sfsRoom.sfsRoomDetail.player1.border, sfsRoom.sfsRoomDetail.player1.IsVip());
			}
			else
			{
				uiPlayer1.LoadUserInfo("------", 0L, -1, -1, "none", "default1");
			}
			if (sfsRoom.sfsRoomDetail.player2 != null)
			{
				uiPlayer2.LoadUserInfo(sfsRoom.sfsRoomDetail.player2.displayName, 0L, sfsRoom.sfsRoomDetail.isCoUp ? (-1) : sfsRoom.sfsRoomDetail.player2.eloCoNgua, sfsRoom.sfsRoomDetail.isCoUp ? sfsRoom.sfsRoomDetail.player2.eloCoUp : (-1), sfsRoom.sfsRoomDetail.player2.avatar, sfsRoom.sfsRoomDetail.player2.border, sfsRoom.sfsRoomDetail.player2.IsVip());
			}
			else
			{
				uiPlayer2.LoadUserInfo("------", 0L, -1, -1, "none", "default1");
			}
		}
		else
		{
			uiPlayer1.LoadUserInfo("------", 0L, -1, -1, "none", "default1");
			uiPlayer2.LoadUserInfo("------", 0L, -1, -1, "none", "default1");
			goViewer.SetActive(value: false);
		}
	}

	public void BtItemClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		LClanJoinRoom.JoinRoom(clanRoomData, tabClanMain.isClanMaster, int.Parse(tabClanMain.dClanInfo.clan_id));
	}

	public void BtInfoClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		LRoomDetailOnly layer = (LRoomDetailOnly)VKSdk.UI.VKLayerController.Instance.ShowLayer("LRoomDetailOnly");
		if (sfsRoom != null)
		{
			layer.Init(sfsRoom.sfsRoomDetail);
		}
		else
		{
			layer.Init(clanRoomData.clanRoom, clanRoomData.index);
		}
	}

	public void BtSettingClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		((LClanRoomSetting)VKSdk.UI.VKLayerController.Instance.ShowLayer("LClanRoomSetting")).Init(this, tabClanMain.dClanInfo.clan_id);
	}
}
public class TabClanMember : MonoBehaviour
{
	[Space(20f)]
	[Header("===========================================================")]
	public TabLCommunityClan _tabClan;
	[Space(20f)]
	public Scrmizu.InfiniteScrollRect _infiniteScroll;
	[Space(20f)]
	public GameObject goTextMore;
	public int number;
	private bool isFirst;
	private int page;
	private DClanInfo dClanInfo;
	private DClanMember dDelMember;
	public List<DClanMember> dClanMembers;

	public void BtBackClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		_tabClan.OpenClanMain(dClanInfo);
	}

	public void OpenTab(DClanInfo dClanInfo)
	{
		this.dClanInfo = dClanInfo;
		base.gameObject.SetActive(value: true);
		isFirst = true;
		page = 0;
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendClanMemberList(page, number, dClanInfo.clan_id);
	}

	public void LoadMember(DClanMemberList dList)
	{
		if (dList == null || dList.data == null || dList.data.Count <= 0)
		{
			return;
		}
		if (page < dList.total_page - 1)
		{
			dList.data.Add(new DClanMember
			{
				display_name = "",
				elo = "-100"
			});
		}
		foreach (DClanMember datum in dList.data)
		{
			datum.isClanMaster = _tabClan.tabClanMain.isClanMaster;
			datum.idClanMaster = _tabClan.tabClanMain.dClanInfo.userid;
			if (datum.idClanMaster.Equals(datum.userid))
			{
				datum.display_name = datum.display_name + "  [" + VKSdk.VKLanguage.GetI2LanguageTranslation("CLAN_MASTER") + "]";
			}
		}
		if (isFirst)
		{
			isFirst = false;
			dClanMembers = new List<DClanMember>();
			_infiniteScroll.SetItemData(dList.data);
		}
		else
		{
			int num = dClanMembers.Count - 1;
			if (num >= 0 && dClanMembers[num].IsNone())
			{
				dClanMembers.RemoveAt(num);
				_infiniteScroll.RemoveAtItemData(num);
			}
			_infiniteScroll.AddRangeItemData(dList.data);
		}
		for (int i = 0; i < dList.data.Count; i++)
		{
			dClanMembers.Add(dList.data[i]);
		}
	}

	public void LoadMoreMember()
	{
		page++;
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendClanMemberList(page, number, dClanInfo.clan_id);
	}

	public void DelMember(DClanMember dClanMember)
	{
		LPopup.OpenPopup("REMOVE_MEMBER", "1_CLAN/CL_MEMBER_DEL_CONFIRM", "OK", "CANCEL", delegate(bool isOk)
		{
			if (isOk)
			{
				dDelMember = dClanMember;
				VKSdk.UI.VKLayerController.Instance.ShowLoading();
				GameWebService.SendClanMemberDel(dClanMember.clan_id, dClanMember.userid);
			}
		});
	}

	public void DelMemberSuccess()
	{
		int num = dClanMembers.IndexOf(dDelMember);
		if (num >= 0)
		{
			dClanMembers.RemoveAt(num);
			_infiniteScroll.RemoveAtItemData(num);
		}
	}

	public void ClearUI()
	{
		try
		{
			_infiniteScroll.ClearItemData();
		}
		catch
		{
		}
	}

	public void Close()
	{
		goTextMore.SetActive(value: false);
		goTextMore.transform.SetParent(base.transform);
		ClearUI();
		if (dClanMembers != null)
		{
			dClanMembers.Clear();
		}
		base.gameObject.SetActive(value: false);
	}
}
[RequireComponent(typeof(RectTransform))]
public class UITabClanMemberItem : MonoBehaviour, Scrmizu.IInfiniteScrollItem
{
	public UIPlayerInfo uiPlayer;
	public UnityEngine.UI.Image imgBackground;
	public GameObject goBtDelete;
	public GameObject goLine;
	public DClanMember dClanMember;
	private GameObject goBtReload;

	public void UpdateItemData(object data)
	{
		DClanMember dClanMember = (DClanMember)data;
		if (base.gameObject.activeSelf && this.dClanMember != null && this.dClanMember == dClanMember)
		{
			return;
		}
		base.gameObject.SetActive(value: true);
		LoadMember(dClanMember);
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
		HideBtReload();
	}

	private void HideBtReload()
	{
		if (goBtReload != null)
		{
			goBtReload.SetActive(value: false);
			goBtReload = null;
		}
	}

	private void LoadMember(DClanMember dTemp)
	{
		dClanMember = dTemp;
		if (dTemp.IsNone())
		{
			LCommunity layer = VKSdk.UI.VKLayerController.Instance.GetLayer<LCommunity>();
			goBtReload = layer.tabClan.tabClanMember.goTextMore;
			goBtReload.transform.SetParent(base.transform);
			goBtReload.SetActive(value: true);
			uiPlayer.gameObject.SetActive(value: false);
			goBtDelete.gameObject.SetActive(value: false);
			goLine.gameObject.SetActive(value: false);
		}
		else
		{
			HideBtReload();
			goBtDelete.gameObject.SetActive(dTemp.isClanMaster && !dTemp.idClanMaster.Equals(dTemp.userid));
			uiPlayer.gameObject.SetActive(value: true);
			goLine.gameObject.SetActive(value: true);
			uiPlayer.LoadUserInfo(dTemp.display_name, 0L, int.Parse(dTemp.elo), int.Parse(dTemp.elo_up), dTemp.avatar, dTemp.border, dTemp.IsVip());
		}
	}

	public void BtItemClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		if (dClanMember.IsNone())
		{
			TabClanMember tabClanMember = VKSdk.UI.VKLayerController.Instance.GetLayer<LCommunity>().tabClan.tabClanMember;
			tabClanMember.LoadMoreMember();
		}
		else
		{
			((LUserDetail)VKSdk.UI.VKLayerController.Instance.ShowLayer("LUserDetail")).Init(new DUserInfoShort(dClanMember), LUserDetail.UserDetailType.Normal);
		}
	}

	public void BtDeleteClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		TabClanMember tabClanMember = VKSdk.UI.VKLayerController.Instance.GetLayer<LCommunity>().tabClan.tabClanMember;
		tabClanMember.DelMember(dClanMember);
	}
}
public class TabClanMenu : MonoBehaviour
{
	[Space(20f)]
	[Header("===========================================================")]
	public TabLCommunityClan _tabClan;
	[Space(20f)]
	public VKSdk.UI.VKButtonSlide tabSlide;
	[Space(20f)]
	public VKSdk.UI.VKInfiniteScroll _clanScroll;
	public RectTransform rectClanContent;
	[Space(20f)]
	public TMPro.TMP_Text txtNotify;
	[Space(20f)]
	public UnityEngine.UI.InputField inpSearch;
	public GameObject goClanSearch;
	[Space(10f)]
	public int offsetTopNormal;
	public int offsetTopSearch;
	private List<DClanItem> dItems;

	public void OnTabChange()
	{
		LoadClan();
	}

	public void BtCreateClanClickListener()
	{
		_ = (LCreateClan)VKSdk.UI.VKLayerController.Instance.ShowLayer("LCreateClan");
	}

	public void BtClanSearchClickListener()
	{
		string text = inpSearch.text.Trim();
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		if (string.IsNullOrEmpty(text))
		{
			GameWebService.SendClanListRequest(isMyClan: false);
		}
		else
		{
			GameWebService.SendClanListRequest(text);
		}
	}

	public void OnClickSearch()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		string text = inpSearch.text.Trim();
		if (string.IsNullOrEmpty(text))
		{
			VKSdk.Notify.VKNotifyController.Instance.AddNotify("1_CLAN/FR_FIND_MINCHAR");
			return;
		}
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendSearchGroupRequest(text);
	}

	public void OpenTab()
	{
		_clanScroll.OnFill += OnFillItem;
		_clanScroll.OnHeight += OnHeightItem;
		base.gameObject.SetActive(value: true);
		StartCoroutine(WaitLoadFirst(0));
	}

	public void ReOpenTab()
	{
		_clanScroll.OnFill += OnFillItem;
		_clanScroll.OnHeight += OnHeightItem;
		base.gameObject.SetActive(value: true);
		LoadClan();
	}

	private System.Collections.IEnumerator WaitLoadFirst(int index)
	{
		GameWebService.SendClanEventList();
		yield return new WaitForEndOfFrame();
		tabSlide.Init(index);
		LoadClan();
	}

	public void LoadClan()
	{
		int i;
		ClearUI();
		dItems = null;
		if (tabSlide.currentIndex == 0)
		{
			goClanSearch.SetActive(value: false);
			rectClanContent.offsetMax = new Vector2(rectClanContent.offsetMax.x, offsetTopNormal);
			if (TabLCommunityClan._clanJoineds == null)
			{
				SetNotify("");
				VKSdk.UI.VKLayerController.Instance.ShowLoading();
				GameWebService.SendClanListRequest(isMyClan: true);
				return;
			}
			dItems = TabLCommunityClan._clanJoineds.data;
		}
		else
		{
			goClanSearch.SetActive(value: true);
			rectClanContent.offsetMax = new Vector2(rectClanContent.offsetMax.x, offsetTopSearch);
			if (TabLCommunityClan._clanSearchs == null)
			{
				SetNotify("");
				VKSdk.UI.VKLayerController.Instance.ShowLoading();
				GameWebService.SendClanListRequest(isMyClan: false);
				return;
			}
			dItems = TabLCommunityClan._clanSearchs.data;
		}
		if (DatabaseManager._clanEvents != null && DatabaseManager._clanEvents.data != null && DatabaseManager._clanEvents.data.Count > 0)
		{
			List<DClanItem> list = DatabaseManager._clanEvents.data;
			if (dItems != null && dItems.Count > 0)
			{
				dItems = new List<DClanItem>(dItems);
				for (i = dItems.Count - 1; i >= 0; i--)
				{
					if (list.FirstOrDefault((DClanItem x) => x.clan_id.Equals(dItems[i].clan_id)) != null)
					{
						dItems.RemoveAt(i);
					}
				}
				dItems.InsertRange(0, list);
			}
			else
			{
				dItems = new List<DClanItem>(list);
			}
		}
		if (dItems != null && dItems.Count > 0)
		{
			SetNotify("");
			if (DatabaseManager._items != null)
			{
				var timeServer = DatabaseManager._items.timeServer;
				DatabaseManager._items.UpdateServerTime();
				dItems.ForEach(delegate(DClanItem a)
				{
					a.RecheckAction(DatabaseManager._items.timeServer);
				});
			}
			_clanScroll.InitData(dItems.Count);
		}
		else
		{
			SetNotify((tabSlide.currentIndex == 0) ? "1_CLAN/CL_JOINED_NONE" : "1_CLAN/CL_FIND_NONE");
		}
	}

	public void SetNotify(string strNotify)
	{
		if (string.IsNullOrEmpty(strNotify))
		{
			txtNotify.gameObject.SetActive(value: false);
			return;
		}
		txtNotify.text = VKSdk.VKLanguage.GetI2LanguageTranslation(strNotify);
		txtNotify.gameObject.SetActive(value: true);
	}

	public void ClearUI()
	{
		try
		{
			_clanScroll.RecycleAll();
		}
		catch
		{
		}
	}

	public void LoadUI()
	{
	}

	public void Close()
	{
		_clanScroll.OnFill -= OnFillItem;
		_clanScroll.OnHeight -= OnHeightItem;
		ClearUI();
		base.gameObject.SetActive(value: false);
	}

	public void ReloadMyClan()
	{
		tabSlide.Init(0);
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendClanListRequest(isMyClan: true);
	}

	private void OnFillItem(int index, GameObject item)
	{
		item.GetComponent<UITabClanMenuItem>().LoadItem(dItems[index], _tabClan.IsClanFollowed(dItems[index].clan_id));
	}

	private int OnHeightItem(int index)
	{
		return 160;
	}
}
public class UITabClanMenuItem : MonoBehaviour
{
	public UnityEngine.UI.Text txtClanName;
	public UnityEngine.UI.Text txtClanId;
	public UnityEngine.UI.Text txtClanDesc;
	public UnityEngine.UI.Text txtUser;
	public UnityEngine.UI.Image imgBackground;
	public UnityEngine.UI.Image imgBorder;
	public UnityEngine.UI.Image imgLogo;
	public GameObject goJoined;
	public List<GameObject> goActions;
	public TMPro.TMP_Text txtAction;
	private DClanItem dItem;
	private Texture2D texLogo;

	private void OnDestroy()
	{
		DestroyTexture();
	}

	public void LoadItem(DClanItem dItem, bool isJoined)
	{
		string filename;
		this.dItem = dItem;
		DestroyTexture();
		if (dItem.userid.Equals(DatabaseManager._user.userid))
		{
			txtClanName.text = dItem.clan_name + "  [" + VKSdk.VKLanguage.GetI2LanguageTranslation("CLAN_MASTER") + "]";
		}
		else
		{
			txtClanName.text = dItem.clan_name;
		}
		txtClanId.text = "ID: " + dItem.code;
		txtClanDesc.text = (string.IsNullOrEmpty(dItem.noti_out) ? "" : dItem.noti_out);
		txtUser.text = dItem.number_member;
		if (!string.IsNullOrEmpty(dItem.logo) && dItem.logo.Contains("http"))
		{
			string[] array = dItem.logo.Split(new char[1]
			{
				'/'
			});
			filename = array[array.Length - 1];
			if (!string.IsNullOrEmpty(filename) && VKSdk.FileHelper.CheckFileExists(filename))
			{
				texLogo = VKSdk.FileHelper.LoadTexture(filename);
			}
			if (texLogo == null)
			{
				StartCoroutine(VKSdk.VKCommon.DownloadImageFromURL(dItem.logo, delegate(Texture2D texture2DNew)
				{
					if (texture2DNew != null)
					{
						VKSdk.FileHelper.SaveTextureToFile(texture2DNew, filename);
						imgLogo.sprite = VKSdk.VKCommon.ConvertTexture2DSprite(texture2DNew);
						texLogo = texture2DNew;
					}
				}));
			}
			else
			{
				imgLogo.sprite = VKSdk.VKCommon.ConvertTexture2DSprite(texLogo);
			}
		}
		else
		{
			imgLogo.sprite = AssetManager.Instance.GetClanLogo(dItem.logo);
		}
		if (string.IsNullOrEmpty(dItem.event_name))
		{
			HideAction();
		}
		else
		{
			ShowAction(dItem.event_name);
		}
		goJoined.SetActive(isJoined);
	}

	public void ShowAction(string key)
	{
		goActions.ForEach(delegate(GameObject a)
		{
			a.SetActive(value: true);
		});
		txtAction.text = VKSdk.VKLanguage.GetI2LanguageTranslation(key);
	}

	public void HideAction()
	{
		goActions.ForEach(delegate(GameObject a)
		{
			a.SetActive(value: false);
		});
	}

	private void DestroyTexture()
	{
		if (texLogo != null)
		{
			try
			{
				UnityEngine.Object.Destroy(texLogo);
			}
			catch
			{
			}
			texLogo = null;
		}
	}

	public void BtItemClickListener()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendClanInfo(dItem.clan_id);
	}
}
