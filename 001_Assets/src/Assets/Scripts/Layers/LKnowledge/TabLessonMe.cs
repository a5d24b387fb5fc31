/*
 * Tab for the player's own lessons: creating boards, lessons and FEN lessons, and listing own or
 * saved lessons. OpenTab requests the lesson list when the cache is empty and shows the VIP locks
 * for levels under 30. While locked, each create button asks the player to BUY, which opens the
 * shop, or TRY. TRY proceeds anyway, followed by an interstitial or, failing that, a native popup
 * ad on the lesson and FEN paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class TabLessonMe : MonoBehaviour {
	[Space(20)] public LKnowledge _knowledge;
	[Space(20)]
	public VKAdsNativeUI adNativeUI;

	[Space(20)] public List<GameObject> goVipLocks;

	[Space(20)] public TextAsset dataBoardDefault;

	public void BtCreateBoardClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		// The first lock stands for all of them, since OpenTab sets every lock to the same state.
		if (goVipLocks[0].activeSelf) {
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_VIP_LOCK", "BUY", "TRY", (bool isOk) => {
				if (isOk) {
					MenuBarController.Instance.OpenTabShop();
				} else {
					VKLayerController.Instance.ShowLayer("LGameLesson");
				}
			}, true);
		} else {
			VKLayerController.Instance.ShowLayer("LGameLesson");
		}
	}

	public void BtCreateLessonClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		if (goVipLocks[0].activeSelf) {
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_VIP_LOCK", "BUY", "TRY", (bool isOk) => {
				if (isOk) {
					MenuBarController.Instance.OpenTabShop();
				} else {
					// The TRY path loads the default board JSON into GameLessonManager before the
					// lesson layer opens.
					GameLessonManager.jsonBoard = dataBoardDefault.text;
					VKLayerController.Instance.ShowLayer("LGameLesson");
					// A native popup is tried only when the interstitial was not shown and the
					// placement allows it.
					if (!VKAdsManager.Instance.ShowAdInterstitial(VKAdsInterType.INTERPopupComeBack)) {
						if (VKAdsManager.Instance.AllowShowNativePopup(VKAdsInterType.INTERPopupComeBack)) {
							LNativeAds.ShowNativeAds();
						}
					}
				}
			}, true);
		} else {
			// The unlocked path requests the board list; the "listBanCo" reply opens board
			// selection in LLessonPopup.
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendGetListBanCoRequest();
		}
	}

	public void BtMyLessonClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
		// Shows the _myLesson cache with editing and deletion both on.
		_knowledge.uiContent.LoadAllLesson(LKnowledge._myLesson, isModify: true, isDelete: true, VKLanguage.GetI2LanguageTranslation("LESSON_ME"), () => {
			_knowledge.OpenTabLessonMe();
		});
	}

	public void BtSavedLessonClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		Close();
		// Shows the _myLesson cache with editing off and deletion on, under the LESSON_FOLLOW
		// title.
		_knowledge.uiContent.LoadAllLesson(LKnowledge._myLesson, isModify: false, isDelete: true, VKLanguage.GetI2LanguageTranslation("LESSON_FOLLOW"), () => {
			_knowledge.OpenTabLessonMe();
		});
	}

	public void BtCreateLessonFENClickListener() {
		VKAudioController.Instance.PlaySound("buttonclick_1");
		if (goVipLocks[0].activeSelf) {
			LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_VIP_LOCK", "BUY", "TRY", (bool isOk) => {
				if (isOk) {
					MenuBarController.Instance.OpenTabShop();
				} else {
					LLessonPopup layer = (LLessonPopup)VKLayerController.Instance.ShowLayer("LLessonPopup");
					layer.InitInputFEN();
					if (!VKAdsManager.Instance.ShowAdInterstitial(VKAdsInterType.INTERPopupComeBack)) {
						if (VKAdsManager.Instance.AllowShowNativePopup(VKAdsInterType.INTERPopupComeBack)) {
							LNativeAds.ShowNativeAds();
						}
					}
				}
			}, true);
		} else {
			LLessonPopup layer = (LLessonPopup)VKLayerController.Instance.ShowLayer("LLessonPopup");
			layer.InitInputFEN();
		}
	}

	public void OpenTab() {
		gameObject.SetActive(true);
		ShowNativeAds();
		// Requests the list when the cache is null or empty; LKnowledge stores the reply.
		if (LKnowledge._myLesson.data == null || LKnowledge._myLesson.data.Count <= 0) {
			VKLayerController.Instance.ShowLoading();
			GameWebService.SendGetListBaiHocRequest();
		}

		int total = DatabaseManager.Instance.GetVipLevel();
		goVipLocks.ForEach((a) => {
			// A VIP level of 29 shows every lock; 30 or more hides them.
			a.SetActive(total < 30);
		});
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
		if (adNativeUI.gameObject.activeSelf) {
			adNativeUI.HideAds();
			adNativeUI.gameObject.SetActive(false);
		}
	}
}
