/*
 * Hosts the puzzle lobby's tabs and passes each web-service reply, by its code, to the tab that
 * sent the request. It keeps the daily puzzle data in a static field that the tabs and the game
 * layer read. ShowLayer adds the web-service and ad listeners and opens the menu tab. HideLayer
 * removes them, so replies are handled only while the lobby is shown. Switching tabs goes through
 * ClearUI, which first closes whichever of the menu, rank and list tabs is open. The static
 * helpers read and lower the free item counts in the daily data.
 */
using UnityEngine;
using UnityEngine.Events;
using LitJson;

using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;

public class LPuzzleLobby : VKLayer
{
    /// <summary>
    /// Set only by a successful "cotheDaily" reply and null until then. The IsHave helpers and
    /// ReduceFreeItem check for null before reading it.
    /// </summary>
    public static DPuzzleDaily _puzzleDaily;

	[Space(20)][Header("===========================================================")]
	public TabPuzzleMenu tabMenu;
	public TabPuzzleRank tabRank;
	public TabPuzzleList tabList;
	public TabPuzzleMyList tabMyList;

	//================================================
	// LAYER STATE

	public override void StartLayer()
	{
		base.StartLayer();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
		MenuBarController.Instance.ShowMenu(this, true);
		MenuBarController.Instance.HideSelected();
		MenuBarController.Instance.HideNotify();
        MenuBarController.Instance.LoadPuzzleInfo();

		// Matches the removals in HideLayer, so replies are handled only between ShowLayer and
		// HideLayer.
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
		VKAdsManager.Instance.AddListener(OnAdsResponse);

		OpenTabMenu();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer();
		MenuBarController.Instance.ShowMenu(this, true);
		MenuBarController.Instance.HideSelected();
		MenuBarController.Instance.HideNotify();
        MenuBarController.Instance.LoadPuzzleInfo();

		// The "cotheEnergie" reply then refreshes the menu bar and the free heart button a second
		// time.
		GameWebService.SendGetCoTheEnergie();
		// Only an open menu tab needs its free heart button refreshed.
		if (tabMenu.gameObject.activeSelf) {
			tabMenu.LoadFreeHeart();
		}
	}

	public override void EnableLayer()
	{
		base.EnableLayer();
		// The menu tab's native ad is enabled and disabled together with the layer.
		tabMenu.adNativeUI.Enable();
	}

	public override void DisableLayer()
	{
		base.DisableLayer();
		tabMenu.adNativeUI.Disable();
	}

	public override void HideLayer()
	{
		base.HideLayer();

		VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
		VKAdsManager.Instance.RemoveListener(OnAdsResponse);
	}

	public override void ReloadCanvasScale(float screenRatio, float screenScale)
	{
		base.ReloadCanvasScale(screenRatio, screenScale);
	}

	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
	{
		VKWebServiceStatus status = (VKWebServiceStatus) wstatus;
		// Each case answers a request sent by one of the tabs. Cases whose request showed a
		// loading indicator hide it again, whether the call succeeded or not.
		switch (code) {
			case "cotheDaily":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK) {
					// Replaces the whole daily object. LoadDaily reads it back from this static
					// field, not from a parameter.
					_puzzleDaily = JsonMapper.ToObject<DPuzzleDaily>(data);
					tabMenu.LoadDaily();
				}
				break;

			case "cotheEnergie":
				if (status == VKWebServiceStatus.OK) {
					MenuBarController.Instance.LoadPuzzleInfo();
					tabMenu.LoadFreeHeart();
				}
				break;

			case "cotheRank":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK) {
					tabRank.rankAll = JsonMapper.ToObject<DPuzzleRank>(data);
					// Gives each entry its position in the server list, so the third entry gets
					// index 2.
					for (int i = 0; i < tabRank.rankAll.list_rank.Count; i++) {
						tabRank.rankAll.list_rank[i].index = i;
					}
					// The parsed result stays on the rank tab, so SendGetRank reuses it instead of
					// asking again.
					tabRank.LoadRank(tabRank.rankAll);
				}
				break;

			case "cotheRankDaily":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK) {
					tabRank.rankDaily = JsonMapper.ToObject<DPuzzleRank>(data);
					for (int i = 0; i < tabRank.rankDaily.list_rank.Count; i++) {
						tabRank.rankDaily.list_rank[i].index = i;
					}
					tabRank.LoadRank(tabRank.rankDaily);
				}
				break;

			case "cotheDone":
				VKLayerController.Instance.HideLoading();
				if (status == VKWebServiceStatus.OK) {
					tabList.LoadPuzzle(JsonMapper.ToObject<DPuzzleDoneList>(data));
				}
				break;

			case "userGiaiThe":
				// Empties the list only while that tab is hidden. The next OpenTab then fetches
				// again from page 0, and a visible list is left as it is.
				if (status == VKWebServiceStatus.OK && !tabList.gameObject.activeSelf) {
					tabList.ClearData();
				}
				break;

			case "cotheFreeItem":
				// If another layer is on top, the reply is ignored here and the loading indicator
				// is not hidden.
				if (VKLayerController.Instance.IsCurrentLayer("LPuzzleLobby")) {
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						// Reached through the rewarded-ad path. It lowers the local free heart
						// count by one and opens the random puzzle with no daily flag.
						ReduceFreeItem("energie", 1);
						LGamePuzzle._puzzleId = _puzzleDaily.idrandom;
						LGamePuzzle._isDaily = false;
						VKLayerController.Instance.ShowLayer("LGamePuzzle");
					}
				}
				break;
		}
	}

	public void OnAdsResponse(string code, bool isRewarded)
	{
		// Only a rewarded "freefzheart" ad, watched while this layer is current, asks for the free
		// item. The server reply comes back as "cotheFreeItem".
		if (isRewarded && VKLayerController.Instance.IsCurrentLayer("LPuzzleLobby")) {
			if (code != null && code == "freefzheart") {
				// The shop item is looked up by its image id "energie" in the PUZZLE product type.
				DShopItem dShopItem = DatabaseManager.Instance.GetShopItemByImgId(ProductType.PUZZLE, "energie");
				VKLayerController.Instance.ShowLoading();
				GameWebService.SendCoTheFreeItem(dShopItem.shopid);
			}
		}
	}

	//================================================

	public void OpenTabMenu()
	{
		ClearUI();
		tabMenu.OpenTab();
	}

	public void OpenTabRank()
	{
		ClearUI();
		tabRank.OpenTab();
	}

	public void OpenTabList()
	{
		ClearUI();
		tabList.OpenTab();
	}

	/// <summary>
	/// Closing every active tab first leaves one of these three tabs visible after an Open call.
	/// </summary>
	public void ClearUI()
	{
		if (tabMenu.gameObject.activeSelf) {
			tabMenu.Close();
		}
		if (tabRank.gameObject.activeSelf) {
			tabRank.Close();
		}
		if (tabList.gameObject.activeSelf) {
			tabList.Close();
		}
	}

	/// <summary>
	/// False when the daily data has not loaded yet, and also when the count is zero or less.
	/// </summary>
	public static bool IsHaveFreeHint()
	{
		return _puzzleDaily != null && _puzzleDaily.freeHint > 0;
	}

	public static bool IsHaveFreeUndo()
	{
		return _puzzleDaily != null && _puzzleDaily.freeUndo > 0;
	}

	public static bool IsHaveFreeHeart()
	{
		return _puzzleDaily != null && _puzzleDaily.freeHeart > 0;
	}

	/// <summary>
	/// "hint", "undo" and "energie" lower freeHint, freeUndo and freeHeart. Any other key, a null
	/// key or missing data does nothing. For example, freeHeart 2 with ("energie", 1) becomes 1.
	/// </summary>
	public static void ReduceFreeItem(string key, int num)
	{
		if (_puzzleDaily != null && key != null) {
			switch (key) {
				case "hint":
					_puzzleDaily.freeHint -= num;
					break;
				case "undo":
					_puzzleDaily.freeUndo -= num;
					break;
				case "energie":
					_puzzleDaily.freeHeart -= num;
					break;
			}
		}
	}
}
