/*
 * Ranking screen with three tabs on vkTabSlide: tabs 0 and 1 show two separate elo top lists, and
 * tab 2 shows a money list. Rank data arrives from the web service as a response with the code
 * "rank". Each response is cached, so switching tabs requests data only when the needed list is
 * missing. LoadData fills the infinite scroll through OnFillItem. If the user is not in the list,
 * LoadData shows them in the separate uiRankMe row with their own rank. ShowLayer adds the
 * listeners and HideLayer removes them.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LRank : VKLayer {

	[Space(20)]
	[Header("===========================================================")]

	public VKButtonSlide vkTabSlide;

	[Space(20)]
	public VKInfiniteScroll vkInfiniteScroll;

	[Space(20)]
	public Color[] cBackgrounds;

	public int[] paddings;

	[Space(20)]
	public UILRankItem uiRankMe;

	/// <summary>
	/// dRankEloNgua holds a response stored while tab 0 or tab 2 is selected; dRankEloUp holds one
	/// stored while tab 1 is selected.
	/// </summary>
	private DRankList dRankEloNgua;
	private DRankList dRankEloUp;

	private List<DRankItem> ranks;

    public override void StartLayer ()
	{
		base.StartLayer ();
	}

	public override void ShowLayer ()
	{
		base.ShowLayer ();
		MenuBarController.Instance.ShowMenu(this);
		MenuBarController.Instance.HideSelected();
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
		vkInfiniteScroll.OnFill += OnFillItem;
		vkInfiniteScroll.OnHeight += OnHeightItem;
		Init ();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer ();
		MenuBarController.Instance.ShowMenu(this);
		MenuBarController.Instance.HideSelected();
	}

    public override void EnableLayer ()
    {
        base.EnableLayer ();
    }

	public override void DisableLayer ()
	{
		base.DisableLayer ();
	}

	public override void HideLayer ()
	{
		base.HideLayer ();
		VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
		vkInfiniteScroll.OnFill -= OnFillItem;
		vkInfiniteScroll.OnHeight -= OnHeightItem;
		vkInfiniteScroll.RecycleAll ();
	}

	public void BtBackClickListener()
	{
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void OnTabChange()
	{
		SendGetData ();
		VKAudioController.Instance.PlaySound("tabclick_1");
	}

	//		--------------------------------INFINITE SCROLL PROCCESS--------------------------------

	private void OnFillItem(int index, GameObject item)
	{
		// Marks the row whose user id matches the logged-in user, so it gets the highlight name
		// colour.
		bool isMe = ranks [index].userid.Equals (DatabaseManager._user.userid);
		item.GetComponent<UILRankItem> ().LoadItem (ranks [index], this, cBackgrounds, vkTabSlide.currentIndex, index, isMe);
	}

	private int OnHeightItem(int index)
	{
		// Every row gets the same fixed height of 120.
		return 120;
	}

	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData) {
		VKWebServiceStatus status = (VKWebServiceStatus) wstatus;
		if ("rank".Equals (code)) {
			VKLayerController.Instance.HideLoading ();
			if (status == VKWebServiceStatus.OK) {
				// The list is stored according to the tab selected when the answer arrives.
				if (vkTabSlide.currentIndex == 1) {
					dRankEloUp = LitJson.JsonMapper.ToObject<DRankList> (data);
				} else {
					dRankEloNgua = LitJson.JsonMapper.ToObject<DRankList> (data);
				}

				LoadData ();
				return;
			} else if (status == VKWebServiceStatus.SERVER_EXCEPTION) {
				VKSdk.Notify.VKNotifyController.Instance.AddNotify ("50_PopupContents/GR_EMPTY", VKSdk.Notify.VKNotifyController.TypeNotify.Error);
			}
		}
	}

	//		--------------------------------DATA PROCCESS--------------------------------
	public void Init()
	{
		vkInfiniteScroll.RecycleAll ();
		SendGetData ();
	}

	public void SendGetData()
	{
		// The money list comes in either response, so any cached list is enough for tab 2.
		if (vkTabSlide.currentIndex == 2) {
			if (dRankEloNgua != null || dRankEloUp != null) {
				LoadData ();
				return;
			}
		} else {
			if (vkTabSlide.currentIndex == 0 && dRankEloNgua != null) {
				LoadData ();
				return;
			} else if (vkTabSlide.currentIndex == 1 && dRankEloUp != null) {
				LoadData ();
				return;
			}
		}
		// Asks for the "week" period with cr 1 for tabs 0 and 2, and with cr 2 for tab 1.
		int cr = 1;
		if (vkTabSlide.currentIndex == 1) {
			cr = 2;
		}
		VKLayerController.Instance.ShowLoading ();
		GameWebService.SendRankGetRequest ("week", cr);
	}

	public void LoadData()
	{
		vkInfiniteScroll.RecycleAll ();
		try {
			int tab = vkTabSlide.currentIndex;
			// The empty catch below swallows any failure: a missing list, an unparsable rank, or
			// tab 2 with no data leaving ranks null. The scroll is left empty in those cases.
			int meRank = 10000;
			ranks = null;
			if (tab == 0) {
				ranks = dRankEloNgua.topelo;
				meRank = int.Parse (dRankEloNgua.userrank.rank_ngua);
			} else if (tab == 1) {
				ranks = dRankEloUp.topelo;
				meRank = int.Parse (dRankEloUp.userrank.rank_up);
			} else if (tab == 2) {
				DRankList drl = dRankEloNgua != null ? dRankEloNgua : dRankEloUp;
				if (drl != null) {
					ranks = drl.topmoney;
					meRank = int.Parse (drl.userrank.rank_money);
				}
			}
			bool isContantMe = ranks.Exists ((DRankItem a) => {
				return a.userid.Equals (DatabaseManager._user.userid);
			});
			// paddings[0] applies when the user is in the list; paddings[1] leaves room for the
			// separate uiRankMe row.
			vkInfiniteScroll.BottomPadding = paddings[isContantMe ? 0 : 1];
			vkInfiniteScroll.InitData (ranks.Count);
			if (isContantMe) {
				uiRankMe.gameObject.SetActive (false);
			} else {
				DRankItem drMe = new DRankItem (DatabaseManager._user);
				// meRank is passed as the row index, so UILRankItem displays it plus one and
				// chooses the background by its parity.
				uiRankMe.LoadItem (drMe, this, cBackgrounds, vkTabSlide.currentIndex, meRank, true);
			}
		} catch {
		}
	}

	public bool IsTabCoUp()
	{
		return vkTabSlide.currentIndex == 1;
	}
}
