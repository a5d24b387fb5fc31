/*
 * Leaderboard tab with two views chosen by the slide control: index 0 is daily, and any other
 * index is all-time. Each view's data is asked for once and kept in rankDaily or rankAll, which
 * the lobby fills when the reply arrives. LoadRank fills the scroll. If the current user is not in
 * the list, it also shows a separate row for them below.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI; 
using VKSdk;
using VKSdk.UI;
using Scrmizu;

public class TabPuzzleRank : MonoBehaviour
{
	[Space(20)][Header("===========================================================")]
	public LPuzzleLobby _lobby;

	[Space(20)]
	public VKButtonSlide tabSlide;

	[Space(20)]
	public InfiniteScrollRect _infiniteScroll;
	
	[Space(20)]
	public RectTransform rectList;
	public UIPuzzleRankItem uiRankMe;

	[Space(20)]
	public GameObject goBackground;

	/// <summary>
	/// Null until fetched. Nothing in this class resets them, so switching views reuses earlier
	/// data.
	/// </summary>
	public DPuzzleRank rankDaily, rankAll;

	//================================================

	public void BtBackClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		_lobby.OpenTabMenu();
	}

	public void OnTabChange()
	{
		VKAudioController.Instance.PlaySound("tabclick_1", false);
		// A tab switch reuses cached data, or shows loading and asks for the data when that view
		// has none yet.
		SendGetRank();
	}

	//================================================

	public void OpenTab()
	{
		goBackground.SetActive(true);
		this.gameObject.SetActive(true);
		SendGetRank();
	}

	public void SendGetRank()
	{
		if (tabSlide.currentIndex == 0) {
			if (rankDaily == null) {
				VKLayerController.Instance.ShowLoading();
				GameWebService.SendGetCoTheRankDaily();
			}
			else {
				LoadRank(rankDaily);
			}
		}
		else {
			if (rankAll == null) {
				VKLayerController.Instance.ShowLoading();
				GameWebService.SendGetCoTheRank();
			}
			else {
				LoadRank(rankAll);
			}
		}
	}

	public void LoadRank(DPuzzleRank ranks)
	{
		ClearUI();
		_infiniteScroll.SetItemData(ranks.list_rank);

		DUserInfo userMe = DatabaseManager._user;
		// The current user is found by matching userid against DatabaseManager._user.
		if (ranks.list_rank.FirstOrDefault(a => a.userid.Equals(userMe.userid)) != null) {
			uiRankMe.gameObject.SetActive(false);
			// The list bottom offset is 140 when no extra row is needed. It becomes 280 to make
			// room for the separate user row.
			rectList.offsetMin = new Vector2(rectList.offsetMin.x, 140);
		}
		else {
			uiRankMe.gameObject.SetActive(true);
			rectList.offsetMin = new Vector2(rectList.offsetMin.x, 280);
			// A user_rank.stt of zero or less becomes index -1, and any other value is used as is.
			// So stt 0 gives -1 and stt 57 gives 57.
			uiRankMe.LoadRank(new DPuzzleRankItem() {
				userid = userMe.userid,
				the = ranks.user_rank.sothe.ToString(),
				totat_time = ranks.user_rank.total_time.ToString(),
				
				display_name = userMe.display_name,
				avatar = userMe.avatar,
				border = userMe.border,
				elo = userMe.elo.ToString(),
				elo_up = userMe.elo_up.ToString(),
				gold_money = userMe.gold_money.ToString(),
				user_vip = userMe.user_vip,
				index = ranks.user_rank.stt <= 0 ? -1 : ranks.user_rank.stt
			});
		}
	}

	//================================================

	public void ClearUI()
	{
		// Any exception from clearing is swallowed.
		try {
			_infiniteScroll.ClearItemData();
		} catch {}
	}

	public void Close()
	{
		ClearUI();
		goBackground.SetActive(false);
		this.gameObject.SetActive(false);
	}
}
