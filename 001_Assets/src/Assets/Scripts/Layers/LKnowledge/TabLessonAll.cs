/*
 * Tab listing lesson categories. Basic lessons come from the static cache or are requested from
 * the server, with the reply handled in LKnowledge. Advanced and master lessons show a coming-soon
 * popup, and the master-battle button switches tabs. Opening and closing the tab shows and hides
 * its native ad.
 */
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class TabLessonAll : MonoBehaviour {
	[Space(20), Header("===========================================================")]
	[SerializeField] public LKnowledge _knowledge;
	[Space(20)]
	public VKAdsNativeUI adNativeUI;

	public void BtLessonBasicClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
		// A non-empty cache is shown at once; otherwise the list is requested and the
		// "listBaihocCallania" reply loads it.
		if (LKnowledge._callaniaLesson.data != null && LKnowledge._callaniaLesson.data.Count > 0) {
			_knowledge.uiContent.LoadAllLesson(LKnowledge._callaniaLesson, isModify: false, isDelete: false, VKLanguage.GetI2LanguageTranslation("LESSON_BASIC"), () => {
				_knowledge.OpenTabLessonAll();
			});
		} else {
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendGetListBaiHocCallaniaRequest();
		}
	}

	public void BtLessonAdvancedClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		LPopup.OpenPopup("NOTIFICATION", "FUNCTION_COMMINGSOON", true);
	}

	public void BtLessonMasterClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		LPopup.OpenPopup("NOTIFICATION", "FUNCTION_COMMINGSOON", true);
	}

	public void BtMasterBattleClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
		_knowledge.OpenTabMasterBattle();
	}

	public void OpenTab() {
		gameObject.SetActive(true);
		ShowNativeAds();
	}

	public void ClearUI() {
	}

	public void Close() {
		HideNativeAds();
		ClearUI();
		gameObject.SetActive(false);
	}

	public void ShowNativeAds() {
		if (VKAdsManager.Instance.IsHaveNativeAds()) {
			VKAdsManager.Instance.ShowAdNative(adNativeUI);
		}
	}

	public void HideNativeAds() {
		// The ad is hidden only when its view is active.
		if (adNativeUI.gameObject.activeSelf) {
			adNativeUI.HideAds();
			adNativeUI.gameObject.SetActive(false);
		}
	}
}
