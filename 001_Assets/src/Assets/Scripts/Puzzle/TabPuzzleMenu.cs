/*
 * Main lobby tab: the daily puzzle, a random puzzle, links to the rank and done-list tabs, and a
 * native ad. OpenTab asks for the daily and energy data. The lobby then calls LoadDaily and
 * LoadFreeHeart when the replies arrive. The play buttons set LGamePuzzle's static puzzle id and
 * daily flag before showing that layer. The random puzzle needs an "energie" bag item. Without one
 * it tries a rewarded ad when the ad button is visible, and otherwise opens the package layer.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using VKSdk;
using VKSdk.UI;

public class TabPuzzleMenu : MonoBehaviour
{
	[Space(20)][Header("===========================================================")]

	public LPuzzleLobby _lobby;

	[Space(20)]
	public VKAdsNativeUI adNativeUI;

	[Space(20)]
	public TMP_Text txtDailyTitle, txtDailyDone, txtDailyBest;

	[Space(20)]
	public GameObject goPuzzleAds;

	//================================================

	public void BtDailyClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		// If the daily data is not loaded, this gives null, which is handled the same as all
		// dailies done.
		string current_id = LPuzzleLobby._puzzleDaily?.GetCurrentId();
		if (string.IsNullOrEmpty(current_id)) {
			LPopup.OpenPopup("NOTIFICATION", "2_Puzzle/PZ_DAILY_DONE", true);
		} 
		else {
			LGamePuzzle._puzzleId = current_id;
			LGamePuzzle._isDaily = true;
    		VKLayerController.Instance.ShowLayer("LGamePuzzle");
		}
	}

	public void BtPuzzleClickListener()
	{
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
		DBagItem dBagItem = DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, "energie");
		if (dBagItem == null || dBagItem.GetNumber() <= 0) {
			// The ad is tried only while the ad button is active. If ShowAdReward returns false,
			// the package layer opens. The reward comes back through LPuzzleLobby.OnAdsResponse.
			if (!goPuzzleAds.activeSelf || !VKAdsManager.Instance.ShowAdReward("freefzheart")) {
				VKLayerController.Instance.ShowLayer("LPuzzlePackage");
			}
		}
		else {
			// With energy but no daily data loaded yet, the button does nothing.
			if (LPuzzleLobby._puzzleDaily == null) return;
			goPuzzleAds.SetActive(false);
			LGamePuzzle._puzzleId = LPuzzleLobby._puzzleDaily.idrandom;
			LGamePuzzle._isDaily = false;
        	VKLayerController.Instance.ShowLayer("LGamePuzzle");
		}
	}

	public void BtRankClickListener()
	{
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
		_lobby.OpenTabRank();
	}

	public void BtPuzzleDoneClickListener()
	{
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
		_lobby.OpenTabList();
	}

	public void BtCreateClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		LPopup.OpenPopup("NOTIFICATION", "FUNCTION_COMMINGSOON", true);
	}

	public void BtPuzzleSavedClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		LPopup.OpenPopup("NOTIFICATION", "FUNCTION_COMMINGSOON", true);
	}

	public void BtDailyInfoClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		LTournamentRule.ShowRuleI2("2_Puzzle/PZ_INFO_1");
	}

    //======================================================

    public void BtPuzzleInfoClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		LTournamentRule.ShowRuleI2("2_Puzzle/PZ_INFO_2");
	}

	public void BtCloseAdNativeClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1", false);
		HideNativeAds();
	}

    //======================================================

	public void OpenTab()
	{
		this.gameObject.SetActive(true);
		ShowNativeAds();
		// One loading indicator covers both requests. Only the "cotheDaily" reply hides it.
		VKLayerController.Instance.ShowLoading();
		GameWebService.SendGetCoTheDaily();
		GameWebService.SendGetCoTheEnergie();
	}

	public void LoadDaily()
	{
		DPuzzleDaily dDaily = LPuzzleLobby._puzzleDaily;
		// With current_done 3 and five entries in data, the title ends in " (3/5)".
		txtDailyTitle.text = VKLanguage.GetI2LanguageTranslation("2_Puzzle/PZ_DAILY") + " (" + dDaily.current_done + "/" + dDaily.data.Count + ")";
		txtDailyDone.text = string.Format(VKLanguage.GetI2LanguageTranslation("2_Puzzle/PZ_DAILY_DESC1"), dDaily.user_done);
		string username = (string.IsNullOrEmpty(dDaily.username_top) ? "..." : dDaily.username_top);
		// Missing values show "...". A non-empty time_top is read with int.Parse, so it must be
		// integer text.
		string time = (string.IsNullOrEmpty(dDaily.time_top) ? "..." : VKCommon.ConvertIntegerToTimeString(int.Parse(dDaily.time_top), false));
		txtDailyBest.text = string.Format(VKLanguage.GetI2LanguageTranslation("2_Puzzle/PZ_DAILY_DESC2"), username, time);
	}

	public void LoadFreeHeart()
	{
		bool isHavePuzzleAds = VKAdsManager.Instance.IsHaveVideoAds();
		DBagItem dBagItem = DatabaseManager.Instance.GetBagItemContain(ProductType.PUZZLE, "energie");
		// All three conditions must hold: no energy, a video ad available and a free heart left.
		// With 0 energy, an ad ready and freeHeart 1 the button shows, but freeHeart 0 hides it.
		goPuzzleAds.SetActive((dBagItem == null || dBagItem.GetNumber() <= 0) && isHavePuzzleAds && LPuzzleLobby.IsHaveFreeHeart());
	}
	
	//================================================

	public void ClearUI()
	{}

	public void Close()
	{
		HideNativeAds();
		ClearUI();
		this.gameObject.SetActive(false);
	}

	//================================================

	public void ShowNativeAds()
	{
		if (VKAdsManager.Instance.IsHaveNativeAds()) {
			VKAdsManager.Instance.ShowAdNative(adNativeUI);
		}
	}

	public void HideNativeAds()
	{
		// Only an active ad object is hidden and turned off. Otherwise the call does nothing.
		if (adNativeUI.gameObject.activeSelf) {
			adNativeUI.HideAds();
			adNativeUI.gameObject.SetActive(false);
		}
	}
}
