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
