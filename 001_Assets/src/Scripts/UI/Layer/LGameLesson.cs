/*
 * Drives the lesson screen's UI. GameLessonManager asks it to show or hide three groups of
 * controls (board setup, lesson editing, lesson viewing), and button taps are passed back to
 * GameLessonManager. Saving checks the VIP level, asks for a name through LLessonPopup, then sends
 * the exported board or lesson as JSON through GameWebService. OnWebServiceResponse, registered in
 * ShowLayer and removed in HideLayer, hides the loading overlay and closes the layer when the save
 * succeeds. The turn and chess-up lists reuse pooled item objects that grow on demand and are
 * hidden rather than destroyed, and navigation taps are throttled by one shared allowNextBack
 * flag.
 */
using LitJson;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using VKSdk.WebService;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Linq;
using System;
using VKSdk.Notify;

public class LGameLesson : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    [Header("Bước xếp bàn cờ")]
    public Button btSaveBuild;
    public Button btClearBuild;
    [Space(10)]
    public GameObject goTitleBuild;
    public GameObject goSortCoTuong;
    public GameObject goSortCoUp;


    [Space(50)]
    [Header("Bước chỉnh bài học")]
    public Button btShare;
    public Button btSaveLesson;
    public Button btClearLesson;
    public Button btClearDescLesson;
    public Button btBackLesson;
    public Button btNextLesson;
    public Button btBackNode;
    public Button btNextNode;
    public Text txtTurnCount;
    [Space(10)]
    [Header("Lesson turn")]
    public GameObject goLessonTurn;
    public GameObject goBtEditTurn;
    public GameObject goBtSaveTurn;
    public GameObject goTurnItemPrefab;
    public GameObject goTurnItemContent;
    /// <summary>
    /// Pool of turn rows, allocated in StartLayer and filled lazily by ShowTurnUI; rows are added
    /// but never removed, and HideTurnUI deactivates all of them.
    /// </summary>
    List<UILLessonTurnItem> uiTurnItems;

    [Space(10)]
    [Header("Lesson select chess")]
    public GameObject goLessonChessSelect;
    /// <summary>
    /// Fixed slots assigned in the Inspector; ShowChessSelectUI fills them from index 0 in order,
    /// one slot per distinct piece type it lists.
    /// </summary>
    public List<UILLessonChessSelectItem> uiChessSelectItems;

    [Space(10)]
    [Header("Lesson chess up")]
    public GameObject goLessonChessUp;
    public GameObject goBtEditChessUp;
    public GameObject goBtSaveChessUp;
    public GameObject goChessUpItemPrefab;
    public GameObject goChessUpItemContent;
    /// <summary>
    /// Pool of chess-up rows, allocated in StartLayer and grown by ShowChessUpUI in the same way as
    /// uiTurnItems.
    /// </summary>
    List<UILLessonChessUpItem> uiChessUpItems;
    [Space(10)]
    [Header("Thông tin")]
    public InputField inpDescLesson;
    public Text txtFileName;
    [Space(10)]
    public GameObject goScrollDesc;
    public ScrollRect scrollDesc;
    public Text txtScrollDesc;


    [Space(10)]
    public RectTransform rectScroll;
    public RectTransform rectInput;

    [Space(10)]
    public Transform[] tranNails;
    [Space(50)]
    public float delayToNextBack;
    /// <summary>
    /// Set in ShowLayer; HideLayer compares the elapsed time against 600 seconds to choose which
    /// music to resume.
    /// </summary>
    DateTime timeStart;
    /// <summary>
    /// Cleared when CheckAllowNextBack accepts a tap and set again by a LeanTween delayed call;
    /// HideLayer cancels pending calls, so ShowLayer resets it to true to keep a cancelled reset
    /// from leaving navigation locked.
    /// </summary>
    bool allowNextBack;
    /// <summary>
    /// Localized TURN_COUNT label followed by ": ", built once in StartLayer and put before the
    /// number in LoadDescLesson.
    /// </summary>
    string strTurnCount;

    /// <summary>
    /// Allocates the item pools, so ShowTurnUI, HideTurnUI and the chess-up methods depend on
    /// StartLayer having run first.
    /// </summary>
    public override void StartLayer()
    {
        base.StartLayer();
        strTurnCount = VKLanguage.GetI2LanguageTranslation("TURN_COUNT") + ": ";

        uiTurnItems = new List<UILLessonTurnItem>();
        uiChessUpItems = new List<UILLessonChessUpItem>();

        // A zero size means VKNotifyController has no size to report, and the Inspector widths are
        // kept; otherwise both rects take that width minus 4 (e.g. 720 gives 716) and keep their
        // heights.
        Vector2 sizeScroll = VKNotifyController.Instance.GetRectSize();
        if (sizeScroll != Vector2.zero)
        {
            rectScroll.sizeDelta = new Vector2(sizeScroll.x - 4, rectScroll.sizeDelta.y);
            rectInput.sizeDelta = new Vector2(sizeScroll.x - 4, rectInput.sizeDelta.y);
        }
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        MenuBarController.Instance.DisableClick();
        VKGameConfig.Instance.SetTargetFarmeRate(true);
        this.timeStart = DateTime.Now;
        ThisGameManager.PlayMusicBattle();
        // Paired with RemoveListener in HideLayer, so save responses reach this layer only while
        // it is shown.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
        this.allowNextBack = true;
        VKAnalytics.TrackScreenView("LGameLesson");
        DatabaseManager._setting.suggetChessOn = false;
    }

    public override void ReloadLayer()
    {
        base.ReloadLayer();
    }

    public override void EnableLayer()
    {
        base.EnableLayer();
    }

    public override void DisableLayer()
    {
        base.DisableLayer();
    }

    /// <summary>
    /// Undoes ShowLayer's setup: removes the web-service listener, restores music and frame rate,
    /// and clears the shared lesson state in GameLessonManager.
    /// </summary>
    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        // Sessions longer than 600 seconds switch to the background track; shorter ones go back
        // through VKAudioController.PlayMusicLast.
        if ((DateTime.Now - this.timeStart).TotalSeconds > 600)
        {
            ThisGameManager.PlayMusicBackground();
        }
        else
        {
            VKAudioController.Instance.PlayMusicLast();
        }
        // Drops any pending allowNextBack reset scheduled by CheckAllowNextBack on this
        // GameObject.
        LeanTween.cancel(this.gameObject);
        // Clearing dLessonServer matters for the next open: ButtonSaveLessonClickListener takes
        // the new-lesson path whenever it is null.
        GameLessonManager.jsonBoard = "";
        GameLessonManager.dLessonServer = null;
        VKGameConfig.Instance.SetTargetFarmeRate(false);
        VKAnalytics.TrackScreenView("LMainMenu");
    }


    public override void OnLayerOpenDone()
    {
        base.OnLayerOpenDone();

        MenuBarController.Instance.HideMenu();
    }


    /// <summary>
    /// Asks for confirmation only where leaving could drop work: board building in CREATE mode,
    /// lesson making in EDIT mode. Any other mode closes at once, and the click sound plays in
    /// every branch.
    /// </summary>
    public void ButtonExitClickListener()
    {
        switch (GameLessonManager.lessonMode)
        {
            case LessonMode.CREATE:
                if (GameLessonManager.Instance.IsBoardBuilding())
                {
                    LPopup.OpenPopup("SETUP_BOARD_EXIT", "50_PopupContents/LS_SAVE_SETUPBOARD", "OK", "CANCEL", delegate (bool isOk)
                    {
                        if (isOk)
                        {
                            Close();
                        }
                    }, false);
                }
                else
                {
                    Close();
                }
                break;
            case LessonMode.EDIT:
                if (GameLessonManager.Instance.IsLessonMaking())
                {
                    LPopup.OpenPopup("LESSON_EXIT", "50_PopupContents/LS_SAVE_LESSON", "OK", "CANCEL", delegate (bool isOk)
                    {
                        if (isOk)
                        {
                            Close();
                        }
                    }, false);
                }
                else
                {
                    Close();
                }
                break;
            default:
                Close();
                break;
        }

        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    /// <summary>
    /// Users below VIP level 30 get a purchase prompt instead of saving. Accepting it stores the
    /// exported board in LKnowledge._cacheBoard before the layer closes and shop tab 0 opens.
    /// </summary>
    public void ButtonSaveBoardClickListener()
    {

        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        if (DatabaseManager.Instance.GetVipLevel() < 30)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_VIP_SAVEBOARD_LOCK", "BUY", "SKIP", delegate (bool isOk)
            {
                if (isOk)
                {
                    LKnowledge._cacheBoard = GameLessonManager.Instance.ExportBoardObject();
                    Close();
                    MenuBarController.Instance.OpenTabShop(0);
                }
            }, false);
            return;
        }

        DLessonBoard lBoard = GameLessonManager.Instance.ExportBoardObject();
        // A null export ends the method without saving or any message.
        if (lBoard != null)
        {
            LLessonPopup lPopup = (LLessonPopup)VKLayerController.Instance.ShowLayer("LLessonPopup");
            // The name from the popup is written into the board before it is serialized. The
            // loading overlay stays up until OnWebServiceResponse handles saveBanCo.
            lPopup.InitCreateBoard(delegate (string boardName)
            {
                lBoard.boardName = boardName;
                VKLayerController.Instance.ShowLoading();
                GameWebService.SendSaveBanCoRequest(boardName, JsonMapper.ToJson(lBoard));
            });
        }
    }


    public void ButtonBackNoteClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Node steps use a tenth of delayToNextBack, e.g. 0.5 s becomes 0.05 s.
        if (CheckAllowNextBack(delayToNextBack / 10.0f))
        {
            GameLessonManager.Instance.LessonBackNode();
        }
    }


    public void ButtonNextNoteClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        if (CheckAllowNextBack(delayToNextBack / 10.0f))
        {
            GameLessonManager.Instance.LessonNextNode();
        }
    }


    /// <summary>
    /// The cooldown check comes first and the click sound plays whether or not the step is
    /// accepted.
    /// </summary>
    public void ButtonBackLessonClickListener()
    {
        if (CheckAllowNextBack(delayToNextBack/10.0f))
        {
            GameLessonManager.Instance.LessonBack();
        }
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    public void ButtonNextLessonClickListener()
    {
        // LessonNext receives -1 here, whereas UILLessonTurnItem passes the index of the tapped
        // turn.
        if (CheckAllowNextBack(this.delayToNextBack * 1f))
        {
            GameLessonManager.Instance.LessonNext(-1);
        }
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    public void ButtonClearDescClickListener()
    {
        this.inpDescLesson.text = "";
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    /// <summary>
    /// Tries three cases in order and stops at the first that applies. Below VIP level 30, a shop
    /// prompt appears, and accepting it caches the exported lesson in LKnowledge._cacheLesson. If a
    /// server lesson is loaded, it is resaved after confirmation. Otherwise a new lesson is created
    /// through LLessonPopup.
    /// </summary>
    public void ButtonSaveLessonClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);

        if (DatabaseManager.Instance.GetVipLevel() < 30)
        {
            LPopup.OpenPopup("NOTIFICATION", "50_PopupContents/LS_VIP_SAVELESSON_LOCK", "BUY", "SKIP", delegate (bool isOk)
            {
                if (isOk)
                {
                    LKnowledge._cacheLesson = GameLessonManager.Instance.ExportLessonObject();
                    Close();
                    MenuBarController.Instance.OpenTabShop(0);
                }
            }, false);
            return;
        }

        // A lesson loaded from the server is sent with its id_lesson_chess and empty name and
        // group strings, so the popup is skipped and only the lesson content is serialized.
        if (GameLessonManager.dLessonServer != null)
        {
            LPopup.OpenPopup("LESSON_SAVE", "50_PopupContents/LS_SAVE_LESSON_CONFIRM", "SAVE", "SKIP", delegate (bool isOk)
            {
                if (isOk)
                {
                    DLessonJson dlJson = GameLessonManager.Instance.ExportLessonObject();
                    VKLayerController.Instance.ShowLoading();
                    GameWebService.SendSaveBaiHocRequest(GameLessonManager.dLessonServer.id_lesson_chess, "", "", JsonMapper.ToJson(dlJson));
                }
            }, false);
            return;
        }

        LLessonPopup lPopup = (LLessonPopup)VKLayerController.Instance.ShowLayer("LLessonPopup");
        lPopup.InitSaveLesson(delegate (string lessonName, string groupName)
        {
            // Author, creation date (dd/MM/yyyy) and redStart are set only on this new-lesson
            // path, which sends an empty id together with the chosen name and group.
            DLessonJson dlJson = GameLessonManager.Instance.ExportLessonObject();
            dlJson.lesson = lessonName;
            dlJson.group = groupName;
            dlJson.authorName = DatabaseManager._user.display_name;
            dlJson.authorId = DatabaseManager._user.userid;
            dlJson.createTime = DateTime.Now.ToString("dd/MM/yyyy");
            dlJson.redStart = true;
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendSaveBaiHocRequest("", lessonName, groupName, JsonMapper.ToJson(dlJson));
        });
    }


    /// <summary>
    /// Removal goes through GameLessonManager only after the user confirms; cancelling leaves the
    /// lesson unchanged.
    /// </summary>
    public void ButtonDeleteTurnLessonClickListener()
    {
        LPopup.OpenPopup("REMOVE_TURN", "50_PopupContents/LS_REMOVE_TURN_CONTFIRM", "REMOVE", "SKIP", delegate (bool isOk)
        {
            if (isOk)
            {
                GameLessonManager.Instance.LessonDeleteTurn();
            }
        }, false);
    }


    /// <summary>
    /// Shares the server lesson held in GameLessonManager.dLessonServer, identified by its
    /// id_lesson_chess.
    /// </summary>
    public void ButtonShareClickListener()
    {
        LShare.OpenShare("SHARE", "LESSON_GOOD", "50_PopupContents/LS_SHARE_CONTENT", GameLessonManager.dLessonServer.id_lesson_chess, AutoActionType.LESSON);
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    #region Lesson turn
    /// <summary>
    /// Puts the turn list into delete mode; from then on, tapping a row deletes that turn instead
    /// of jumping to it.
    /// </summary>
    public void ButtonEditTurnClickListener()
    {
        ShowTurnDeleteUI();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    public void ButtonSaveTurnClickListener()
    {
        GameLessonManager.Instance.LessonEditTurnSave();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    public void ButtonCloseTurnClickListener()
    {
        GameLessonManager.Instance.LessonEditTurnClose();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }
    #endregion

    public void ButtonCloseChessSelectClickListener()
    {
        GameLessonManager.Instance.LessonChessSelectClose();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    #region Lesson chess up
    public void ButtonEditChessUpClickListener()
    {
        ShowChessUpDeleteUI();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    public void ButtonSaveChessUpClickListener()
    {
        GameLessonManager.Instance.LessonEditChessUpSave();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }


    public void ButtonCloseChessUpClickListener()
    {
        GameLessonManager.Instance.LessonEditChessUpClose();
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }
    #endregion

    /// <summary>
    /// Applies the GamePlayType.CO_NGUA arrangement, then hides both sort buttons, so only one
    /// arrangement can be picked each time the build UI is shown.
    /// </summary>
    public void ButtonCoTuongClickListener()
    {
        GameLessonManager.Instance.SortBoardByGameType(GamePlayType.CO_NGUA);
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        HideButtonSort();
    }

    /// <summary>
    /// Same as ButtonCoTuongClickListener, but with GamePlayType.CO_UP.
    /// </summary>
    public void ButtonCoUpClickListener()
    {
        GameLessonManager.Instance.SortBoardByGameType(GamePlayType.CO_UP);
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        HideButtonSort();
    }

    /// <summary>
    /// Reacts only to saveBanCo and saveBaihoc and ignores other codes. The loading overlay is
    /// hidden whatever the status, but the layer closes only on OK, so after a failed save the
    /// unsaved work is still on screen.
    /// </summary>
    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;
        switch (code)
        {
            case "saveBanCo":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKNotifyController.Instance.AddNotify("50_PopupContents/LS_SAVE_BOARD_SUCCESS", VKNotifyController.TypeNotify.Success);
                    Close();
                }
                break;
            case "saveBaihoc":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    // A successful lesson save also requests the lesson list again before the
                    // layer closes.
                    GameWebService.SendGetListBaiHocRequest();
                    VKNotifyController.Instance.AddNotify("50_PopupContents/LS_SAVE_LESSON_SUCCESS", VKNotifyController.TypeNotify.Success);
                    Close();
                }
                break;
        }
    }

    /// <summary>
    /// Hides the build and lesson-editing controls; the view-mode controls and the turn and chess
    /// panels are left as they are.
    /// </summary>
    public void ClearUI()
    {
        HideModeBuildUI();
        HideModeCreateLessonUI();
    }

    public void ShowModeBuildUI()
    {
        btSaveBuild.gameObject.SetActive(true);
        goTitleBuild.SetActive(true);
        ShowButtonSort();
    }

    public void HideModeBuildUI()
    {
        btSaveBuild.gameObject.SetActive(false);
        goTitleBuild.SetActive(false);
        HideButtonSort();
    }

    public void ShowButtonSort()
    {
        goSortCoTuong.SetActive(true);
        goSortCoUp.SetActive(true);
    }

    public void HideButtonSort()
    {
        goSortCoTuong.SetActive(false);
        goSortCoUp.SetActive(false);
    }

    /// <summary>
    /// Activating inpDescLesson here also changes LoadDescLesson, which then writes into the input
    /// instead of the read-only scroll text.
    /// </summary>
    public void ShowModeCreateLessonUI()
    {
        btSaveLesson.gameObject.SetActive(true);
        btClearLesson.gameObject.SetActive(true);
        btClearDescLesson.gameObject.SetActive(true);
        btBackLesson.gameObject.SetActive(true);
        btNextLesson.gameObject.SetActive(true);
        btBackNode.gameObject.SetActive(true);
        btNextNode.gameObject.SetActive(true);
        inpDescLesson.gameObject.SetActive(true);
        txtTurnCount.text = "";
    }

    public void HideModeCreateLessonUI()
    {
        btSaveLesson.gameObject.SetActive(false);
        btClearLesson.gameObject.SetActive(false);
        btClearDescLesson.gameObject.SetActive(false);
        btBackLesson.gameObject.SetActive(false);
        btNextLesson.gameObject.SetActive(false);
        btBackNode.gameObject.SetActive(false);
        btNextNode.gameObject.SetActive(false);
        inpDescLesson.gameObject.SetActive(false);
        txtTurnCount.text = "";
    }

    /// <summary>
    /// Changes interactability, not visibility; the clear-lesson button follows showNext, so it is
    /// enabled exactly when moving forward is.
    /// </summary>
    public void ShowButtonNextBack(bool showNext, bool showBack, bool showNextNode, bool showBackNode)
    {
        btNextLesson.interactable = showNext;
        btBackLesson.interactable = showBack;
        btBackNode.interactable = showBackNode;
        btNextNode.interactable = showNextNode;
        btClearLesson.interactable = showNext;
    }

    /// <summary>
    /// A turn count of zero or below blanks the label; e.g. 3 shows the localized label followed by
    /// ": 3".
    /// </summary>
    public void LoadDescLesson(string desc, int turnCount)
    {
        if (turnCount <= 0)
        {
            txtTurnCount.text = "";
        }
        else
        {
            txtTurnCount.text = strTurnCount + turnCount;
        } 
        // Null becomes empty so that both display targets receive a string.
        if (string.IsNullOrEmpty(desc))
            desc = "";
        // The input's own active state picks the target. While editing, the text goes into the
        // input field. Otherwise the read-only scroll view shows it, is hidden when the text is
        // empty, and scrolls back to the top (normalized position 1).
        if (!inpDescLesson.gameObject.activeSelf)
        {
            goScrollDesc.SetActive(!string.IsNullOrEmpty(desc));
            txtScrollDesc.text = desc;
            scrollDesc.verticalNormalizedPosition = 1f;
        }
        else
        {
            inpDescLesson.text = desc;
        }
    }

    public void ShowModeViewLessonUI()
    {
        btShare.gameObject.SetActive(true);
        btBackLesson.gameObject.SetActive(true);
        btNextLesson.gameObject.SetActive(true);
        btBackNode.gameObject.SetActive(true);
        btNextNode.gameObject.SetActive(true);
        goScrollDesc.SetActive(true);
    }

    public void HideModeViewLessonUI()
    {
        btShare.gameObject.SetActive(false);
        btBackLesson.gameObject.SetActive(false);
        btNextLesson.gameObject.SetActive(false);
        btBackNode.gameObject.SetActive(false);
        btNextNode.gameObject.SetActive(false);
        goScrollDesc.SetActive(false);
    }

    /// <summary>
    /// Every row gets the same sprite and a 1-based number, and the edit button is shown in every
    /// mode except VIEW_ONLY. Rows at index count or higher keep their current state; HideTurnUI is
    /// what deactivates them.
    /// </summary>
    public void ShowTurnUI(Sprite sprChess, int count)
    {
        goLessonTurn.SetActive(true);
        goBtEditTurn.SetActive(GameLessonManager.lessonMode != LessonMode.VIEW_ONLY);
        goBtSaveTurn.SetActive(false);
        for(int i = 0; i < count; i++)
        {
            UILLessonTurnItem uiItem = null;
            // Reuses a pooled row when one exists and creates one from the prefab under
            // goTurnItemContent otherwise; e.g. with 2 pooled rows and count 4, rows 2 and 3 are
            // created.
            if(i < uiTurnItems.Count)
            {
                uiItem = uiTurnItems[i];
            }
            else
            {
                uiItem = VKCommon.CreateGameObject<UILLessonTurnItem>(goTurnItemPrefab, goTurnItemContent, true);
                uiTurnItems.Add(uiItem);
            }
            uiItem.LoadItem(i, sprChess, this);
        }
    }

    public void HideTurnUI()
    {
        goLessonTurn.SetActive(false);
        goBtEditTurn.SetActive(false);
        goBtSaveTurn.SetActive(false);
        uiTurnItems.ForEach(a => a.gameObject.SetActive(false));
    }

    /// <summary>
    /// Swaps the edit button for the save button and shows the delete mark on every pooled row,
    /// hidden rows included; each row checks that mark when tapped.
    /// </summary>
    public void ShowTurnDeleteUI()
    {
        goBtEditTurn.SetActive(false);
        goBtSaveTurn.SetActive(true);
        uiTurnItems.ForEach(a => a.goDelete.SetActive(true));
    }

    /// <summary>
    /// Goes through GamePlayManager's piece list and fills one slot per piece type of chessPlayer
    /// that has a non-live piece, using liChess to skip repeated types. A slot is checked when
    /// dlMove.moveNexts already holds a move whose rank equals that type's server string. Slots
    /// after the last one filled are not reset here.
    /// </summary>
    public void ShowChessSelectUI(ChessPlayer chessPlayer, DLessonMove dlMove)
    {
        goLessonChessSelect.SetActive(true);
        int count = 0;
        List<ChessType> liChess = new List<ChessType>();
        foreach (var item in GamePlayManager.Instance.chesses)
        {
            if (item.isLive)
                continue;
            if (item.type == ChessType.NONE)
                continue;
            if (item.player != chessPlayer)
                continue;
            if (liChess.Contains(item.type))
                continue;
            string itemType = item.GetServerStringType();
            uiChessSelectItems[count].LoadItem(itemType, item.type, chessPlayer, this);
            uiChessSelectItems[count].SetChecked(dlMove.moveNexts.FirstOrDefault(a => a.rank.Equals(itemType)) != null);
            count++;
            liChess.Add(item.type);
        }
    }

    public void HideChessSelectUI()
    {
        goLessonChessSelect.SetActive(false);
        uiChessSelectItems.ForEach(a => a.gameObject.SetActive(false));
    }

    /// <summary>
    /// One row per move, showing moves[i].rank and storing i, so a delete can refer back to that
    /// position; rows are pooled as in ShowTurnUI.
    /// </summary>
    public void ShowChessUpUI(ChessPlayer chessPlayer, List<DLessonMove> moves)
    {
        goLessonChessUp.SetActive(true);
        goBtEditChessUp.SetActive(GameLessonManager.lessonMode != LessonMode.VIEW_ONLY);
        goBtSaveChessUp.SetActive(false);
        for (int i = 0; i < moves.Count; i++)
        {
            UILLessonChessUpItem uiItem = null;
            if (i < uiChessUpItems.Count)
            {
                uiItem = uiChessUpItems[i];
            }
            else
            {
                uiItem = VKCommon.CreateGameObject<UILLessonChessUpItem>(goChessUpItemPrefab, goChessUpItemContent, true);
                uiChessUpItems.Add(uiItem);
            }
            uiItem.LoadItem(i, moves[i].rank, chessPlayer, this);
        }
    }

    public void HideChessUpUI()
    {
        goLessonChessUp.SetActive(false);
        goBtEditChessUp.SetActive(false);
        goBtSaveChessUp.SetActive(false);
        uiChessUpItems.ForEach(a => a.gameObject.SetActive(false));
    }

    /// <summary>
    /// Same as ShowTurnDeleteUI, but for the chess-up list; UILLessonChessUpItem reads the delete
    /// mark to choose between deleting and moving.
    /// </summary>
    public void ShowChessUpDeleteUI()
    {
        goBtEditChessUp.SetActive(false);
        goBtSaveChessUp.SetActive(true);
        uiChessUpItems.ForEach(a => a.goDelete.SetActive(true));
    }

    /// <summary>
    /// Works as a cooldown gate. An accepted call returns true and blocks further calls for delay
    /// seconds, and rejected calls return false without extending the block. E.g. with delay 0.5,
    /// taps at 0.0 s and 0.3 s give true and false, and a tap at 0.6 s is accepted again.
    /// </summary>
    public bool CheckAllowNextBack(float delay)
    {
        if (!this.allowNextBack)
            return false;
        this.allowNextBack = false;
        // The call is tied to this GameObject so that LeanTween.cancel in HideLayer can drop it.
        LeanTween.delayedCall(this.gameObject, delay, delegate ()
        {
            this.allowNextBack = true;
        });
        return true;
    }

    /// <summary>
    /// Heights below 170 are replaced by 174. The input gets that height minus 26 and the scroll
    /// view minus 30: a measured 200 gives 174 and 170, and a measured 150 gives 148 and 144.
    /// Widths are kept.
    /// </summary>
    public void LoadInputSize()
    {
        float sizeNail = GetNailSize();
        if (sizeNail < 170f)
            sizeNail = 174f;
        RectTransform rectInput = inpDescLesson.GetComponent<RectTransform>();
        rectInput.sizeDelta = new Vector2(rectInput.sizeDelta.x, sizeNail - 26f);

        RectTransform rectScroll = goScrollDesc.GetComponent<RectTransform>();
        rectScroll.sizeDelta = new Vector2(rectScroll.sizeDelta.x, sizeNail - 30f);
    }

    /// <summary>
    /// Converts nail 0's world position into nail 1's parent space so that both y values share one
    /// coordinate system, then returns the absolute vertical distance between them.
    /// </summary>
    public float GetNailSize()
    {
        float sizeNail = Mathf.Abs(this.tranNails[1].parent.InverseTransformPoint(this.tranNails[0].position).y - this.tranNails[1].localPosition.y);
        return sizeNail;
    }
}
