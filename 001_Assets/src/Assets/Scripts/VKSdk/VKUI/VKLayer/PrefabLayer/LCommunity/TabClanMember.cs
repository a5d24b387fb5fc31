using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
			int last = dClanMembers.Count - 1;
			if (last >= 0 && dClanMembers[last].IsNone())
			{
				dClanMembers.RemoveAt(last);
				_infiniteScroll.RemoveAtItemData(last);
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
		int index = dClanMembers.IndexOf(dDelMember);
		if (index >= 0)
		{
			dClanMembers.RemoveAt(index);
			_infiniteScroll.RemoveAtItemData(index);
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
