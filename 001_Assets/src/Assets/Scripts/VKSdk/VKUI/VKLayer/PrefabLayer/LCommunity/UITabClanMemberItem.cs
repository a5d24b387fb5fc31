using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
