/*
 * Lessons screen with three tabs sharing one content panel. Lesson lists, a cached board or
 * lesson, and master-battle data live in static fields so the tabs and other layers can read them;
 * Instance points here only while shown. Tabs request missing data through GameWebService, and the
 * replies come back to OnWebServiceResponse, which is registered in ShowLayer. That handler picks
 * a branch by the reply's code string, parses the JSON into the static caches and refreshes the
 * UI. On show, a cached board or lesson takes over: the personal tab opens and a popup offers to
 * continue it.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;
using VKSdk.WebService;

public class LKnowledge : VKLayer {
	/// <summary>
	/// Created empty in StartLayer and filled from server replies; the tabs test their data for
	/// null or empty before requesting again.
	/// </summary>
	public static DLessonServerList _callaniaLesson, _myLesson, _savedLesson;

	/// <summary>
	/// Cleared when the player picks SKIP on the continue prompt in ShowLayer.
	/// </summary>
	public static DLessonBoard _cacheBoard;
	public static DLessonJson _cacheLesson;

	public static List<DMaster> _masterBattles;

	/// <summary>
	/// Set in ShowLayer and reset to null in HideLayer.
	/// </summary>
	public static LKnowledge Instance;
	
	[Space(20), Header("===========================================================")]
	[SerializeField] public TabLessonAll tabLessonAll;
	public TabLessonMe tabLessonMe;
	public TabMasterBattle tabMasterBattle;
	[Space(20)]
	public UILKnowledgeContent uiContent;
	[Space(20)]
	public VKButtonSlide tabSlide;

	#region VKLayer Method

	public override void StartLayer() {
		base.StartLayer();
		_callaniaLesson = new DLessonServerList();
		_myLesson = new DLessonServerList();
		_savedLesson = new DLessonServerList();
		uiContent.Init();
	}

	public override void ShowLayer() {
		base.ShowLayer();
		MenuBarController.Instance.ShowMenu(this, true);
		VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
		LKnowledge.Instance = this;
        // A cached board is checked before a cached lesson, and the return means at most one
        // continue prompt is shown.
        if (LKnowledge._cacheBoard != null) {
            this.tabSlide.Init(1);
            this.OpenTabLessonMe();
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_BOARD_CONTINUE", "CONTINUE", "SKIP", delegate (bool isOk) {
                if (isOk) {
                    VKLayerController.Instance.ShowLayer("LGameLesson");
                } else {
                    // Dropping the cache keeps the prompt from appearing on the next show.
                    LKnowledge._cacheBoard = null;
                }
            });
            return;
        }
        if (LKnowledge._cacheLesson != null) {
            this.tabSlide.Init(1);
            this.OpenTabLessonMe();
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_LESSON_CONTINUE", "CONTINUE", "SKIP", delegate (bool isOk) {
                if (isOk) {
                    VKLayerController.Instance.ShowLayer("LGameLesson");
                } else {
                    LKnowledge._cacheLesson = null;
                }
            });
            return;
        }
        // With nothing to continue, the first tab is selected and opened.
        this.tabSlide.Init(0);
        this.OpenTabLessonAll();
    }

	public override void ReloadLayer() {
		base.ReloadLayer();
		MenuBarController.Instance.ShowMenu(this, true);
	}

	public override void EnableLayer() {
		base.EnableLayer();
		// Native ad views follow the layer's enabled state.
		tabLessonAll.adNativeUI.Enable();
		tabLessonMe.adNativeUI.Enable();
	}

	public override void DisableLayer() {
		base.DisableLayer();
		tabLessonAll.adNativeUI.Disable();
		tabLessonMe.adNativeUI.Disable();
	}

	public override void HideLayer() {
		base.HideLayer();
		// Removes the listener added in ShowLayer so replies stop reaching a hidden layer.
		VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
		LKnowledge.Instance = null;
	}

	#endregion

	#region On Click Listener

	public void OnTabChange() {
		// Only indices 0 and 1 open a tab; any other index just plays the sound.
		switch (tabSlide.currentIndex) {
			case 0:
				OpenTabLessonAll();
				break;
			case 1:
				OpenTabLessonMe();
				break;
		}
		VKAudioController.Instance.PlaySound("tabclick_1");
	}

	#endregion

	#region Web Response

	public void OnWebServiceResponse(string code, int wstatus, string data, string baseData) {
		VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
		{
			switch (code) {
				case "listBaihocCallania":
					// Loading is hidden before the status check, so the spinner also closes on a
					// failed reply.
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						ClearUI();
						_callaniaLesson = JsonMapper.ToObject<DLessonServerList>(data);
						// The callback passed here reopens the all-lessons tab when the content
						// panel is left.
						uiContent.LoadAllLesson(_callaniaLesson, false, false, VKLanguage.GetI2LanguageTranslation("LESSON_BASIC"), () => {
							OpenTabLessonAll();
						});
					}

					break;
				case "listBanCo":
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						DLessonBoardServerList dLesson = JsonMapper.ToObject<DLessonBoardServerList>(data);
						LLessonPopup layer = (LLessonPopup)VKLayerController.Instance.ShowLayer("LLessonPopup");
						layer.InitSelectBoard(dLesson);
					}

					break;
				case "listBaihoc":
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						// Only stored; the personal tab's buttons read it later.
						_myLesson = JsonMapper.ToObject<DLessonServerList>(data);
					}
					break;
				case "delBaiHoc":
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						VKNotifyController.Instance.AddNotify("50_PopupContents/LS_LESSON_REMOVE_SUCCESS", VKNotifyController.TypeNotify.Success);
						if (uiContent.uiLessonItem != null) {
							// Removes the deleted lesson from the cache and hides its row. If
							// every row is then hidden, the current group hides too. If every
							// group is hidden, the empty marker shows.
							_myLesson.data.Remove(uiContent.uiLessonItem.dLesson);
							uiContent.uiLessonItem.gameObject.SetActive(false);
							uiContent.uiLessonItem = null;
							if (uiContent.uiLessons.All((a) => { return !a.gameObject.activeSelf; })) {
								uiContent.uiGroupCurrent.gameObject.SetActive(false);
								if (uiContent.uiGroups.All((a) => { return !a.gameObject.activeSelf; })) {
									uiContent.goLessonEmpty.SetActive(true);
								}
							}
						}
					}
					break;
				case "bestMatchPlayerList":
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						_masterBattles = JsonMapper.ToObject<List<DMaster>>(data);
						tabMasterBattle.LoadMaster(_masterBattles);
					}

					break;
				case "bestMatchList":
					VKLayerController.Instance.HideLoading();
					if (status == VKWebServiceStatus.OK) {
						DListGameLog dListGameLog = JsonMapper.ToObject<DListGameLog>(data);
						tabMasterBattle.LoadMatchs(dListGameLog);
					}

					break;
				case "playerInfo2":
					if (status == VKWebServiceStatus.OK) {
						// Win rate is applied only while the master-battle tab is visible.
						if (tabMasterBattle.gameObject.activeSelf) {
							DUserStatistic dUserStatistic = JsonMapper.ToObject<DUserStatistic>(data);
							tabMasterBattle.LoadWinRate(dUserStatistic);
						}
					}
					break;
				case "userStory":
					// Skipped entirely, including HideLoading, while a LUserDetail layer exists.
					if (VKLayerController.Instance.GetLayer<LUserDetail>() == null) {
						VKLayerController.Instance.HideLoading();
						if (status == VKWebServiceStatus.OK) {
							DUserVip duv = JsonMapper.ToObject<DUserVip>(data);
							LTournamentRule.ShowRule(duv.desc, "STORY");
						}
					}
					break;
			}
		}
	}

	#endregion

	public void OpenTabLessonAll() {
		ClearUI();
		tabLessonAll.OpenTab();
	}

	public void OpenTabLessonMe() {
		ClearUI();
		tabLessonMe.OpenTab();
	}

	public void OpenTabMasterBattle() {
		ClearUI();
		tabMasterBattle.OpenTab();
	}

	/// <summary>
	/// Closes whichever tabs are active, so opening one tab leaves only that tab showing.
	/// </summary>
	public void ClearUI() {
		uiContent.ClearUI();
		if (tabLessonAll.gameObject.activeSelf) {
			tabLessonAll.Close();
		}

		if (tabLessonMe.gameObject.activeSelf) {
			tabLessonMe.Close();
		}

		if (tabMasterBattle.gameObject.activeSelf) {
			tabMasterBattle.Close();
		}
	}

	public void GetLessonSuccess(DLessonServer dLesson) {
		// GameLessonManager must hold the lesson before LGameLesson is shown.
		GameLessonManager.dLessonServer = dLesson;
		VKLayerController.Instance.ShowLayer("LGameLesson");
	}
}
