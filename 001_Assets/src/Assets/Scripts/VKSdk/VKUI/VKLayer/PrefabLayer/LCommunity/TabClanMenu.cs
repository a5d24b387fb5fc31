using System.Collections.Generic;
using System.Linq;
using UnityEngine;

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
		VKSdk.UI.VKLayerController.Instance.ShowLayer("LCreateClan");
	}

	public void BtClanSearchClickListener()
	{
		string search = inpSearch.text.Trim();
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		if (string.IsNullOrEmpty(search))
		{
			GameWebService.SendClanListRequest(isMyClan: false);
		}
		else
		{
			GameWebService.SendClanListRequest(search);
		}
	}

	public void OnClickSearch()
	{
		VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1");
		string search = inpSearch.text.Trim();
		if (string.IsNullOrEmpty(search))
		{
			VKSdk.Notify.VKNotifyController.Instance.AddNotify("1_CLAN/FR_FIND_MINCHAR");
			return;
		}
		VKSdk.UI.VKLayerController.Instance.ShowLoading();
		GameWebService.SendSearchGroupRequest(search);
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
