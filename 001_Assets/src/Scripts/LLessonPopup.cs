/*
 * Hosts several panels in one popup: create board, select board, save lesson, add lesson group,
 * select lesson, view history and FEN entry. A caller opens the popup and calls one Init method,
 * which switches on its panel; HideLayer switches every panel off again through ClearUI. The
 * create and save panels check the typed name, then pass it to the callback stored by their Init
 * method and close. The board and lesson rows call back into DeleteBoard, DeleteLesson or
 * SelectLesson, which remember the clicked row before sending a web request. OnWebServiceResponse
 * then hides that row, and GetLessonSuccess opens the lesson layer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;
using VKSdk.Notify;
using VKSdk.WebService;

public class LLessonPopup : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    [Header("CREATE BOARD")]
    public GameObject goCreateBoard;
    public InputField inpBoardName;

    [Header("SELECT BOARD")]
    [Space(40)]
    public GameObject goSelectBoard;
    public GameObject goBoardPrefab;
    public GameObject goBoardContent;
    public GameObject goBoardNone;

    [Header("SAVE LESSON")]
    [Space(40)]
    public GameObject goSaveLesson;
    public InputField inpLessonName;
    public Dropdown dropLessonGroup;

    [Header("ADD GROUP LESSON")]
    [Space(40)]
    public GameObject goAddGroupLesson;
    public InputField inpGroupLessonName;

    [Header("SELECT LESSON")]
    [Space(40)]
    public GameObject goSelectLesson;
    public GameObject goLessonPrefab;
    public GameObject goLessonTitlePrefab;
    public GameObject goLessonContent;

    [Header("VIEW HISTORY")]
    [Space(40)]
    public GameObject goViewHistory;
    public InputField inpViewHistory;

    [Header("INPUT FEN")]
    [Space(40)]
    public GameObject goViewInputFEN;
    public InputField inpInputFEN;

    private DLessonBoard lBoard;

    /// <summary>
    /// Group names shown in the save-lesson dropdown. InitSaveLesson fills it, and
    /// BtAddGroupLessonClickListener appends to it, so the save panel must be opened before a group
    /// is added.
    /// </summary>
    List<string> groups;

    /// <summary>
    /// Set by InitCreateBoard and InitSaveLesson and invoked with the checked name. The matching
    /// Init must run before its button is clicked.
    /// </summary>
    private Action<string> onCreateBoardCallBack;
    private Action<string, string> onSaveLessonCallBack;

    /// <summary>
    /// The row whose delete or select request is in flight. The response handler and
    /// GetLessonSuccess read it to act on the right row.
    /// </summary>
    private UILLessonPopupBoardItem uiBoardItem;
    private UILLessonPopupLessonItem uiLessonItem;

    public override void StartLayer()
    {
        base.StartLayer();
    }

    public override void ShowLayer()
    {
        base.ShowLayer();
        // The listener is registered only while the layer is shown, and HideLayer removes it, so
        // responses to delete requests are handled only during that time.
        VKWebServiceController.Instance.AddListener(OnWebServiceResponse);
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

    public override void HideLayer()
    {
        base.HideLayer();
        VKWebServiceController.Instance.RemoveListener(OnWebServiceResponse);
        ClearUI();
    }

    public void BtCloseClickListener()
    {
        Close();
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtCreateBoardClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Checks run in this order: the trimmed name must not be empty, then it is passed through
        // VKCommon.ReplaceBadMessage, then it is tested with HasSpecialChar against the list ".",
        // "-", "_". Each failure shows its own error and keeps the popup open.
        string name = inpBoardName.text.Trim();
        if (string.IsNullOrEmpty(name))
        {
            VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_TABLE_NAME_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }
        name = VKCommon.ReplaceBadMessage(name);
        if (VKCommon.HasSpecialChar(name, new string[] { ".", "-", "_" }))
        {
            VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_TABLE_NAME_ILLEGAL", VKNotifyController.TypeNotify.Error);
            return;
        }
        // The callback gets the cleaned name, not the raw input text.
        onCreateBoardCallBack(name);
        Close();
    }

    public void BtSaveLessonClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        string name = inpLessonName.text.Trim();
        // The selected group is the text of the dropdown's current option. It is read before the
        // name checks, so it does not depend on them.
        string group = dropLessonGroup.options[dropLessonGroup.value].text;
        if (string.IsNullOrEmpty(name))
        {
            VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_LESSON_NAME_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }
        name = VKCommon.ReplaceBadMessage(name);
        if (VKCommon.HasSpecialChar(name, new string[] { ".", "-", "_" }))
        {
            VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_LESSON_NAME_ILLEGAL", VKNotifyController.TypeNotify.Error);
            return;
        }
        onSaveLessonCallBack(name, group);
        Close();
    }

    // ADD GROUP LESSON ==============================================
    public void BtOpenAddGroupLessonClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        InitAddGroupLesson();
    }

    public void BtAddGroupLessonClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        // Unlike the board and lesson names, the group name is not trimmed before the checks.
        string group = inpGroupLessonName.text;
        {
            if (string.IsNullOrEmpty(group))
            {
                VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_GROUP_NAME_MISSING", VKNotifyController.TypeNotify.Error);
                return;
            }
            group = VKCommon.ReplaceBadMessage(group);
            if (VKCommon.HasSpecialChar(group, new string[] { ".", "-", "_" }))
            {
                VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_GROUP_NAME_ILLEGAL", VKNotifyController.TypeNotify.Error);
                return;
            }
            groups.Add(group);

            // The new group is the last entry, so its index is Count - 1. For example, with three
            // groups the new one is at index 3, and the dropdown is rebuilt with it selected
            // before returning to the save panel.
            int selectGroup = groups.Count - 1;
            VKCommon.LoadDropDownMenu(groups, dropLessonGroup, selectGroup, false);

            goSaveLesson.SetActive(true);
            goAddGroupLesson.SetActive(false);
        }
    }

    public void BtAddGroupLessonCloseClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        goSaveLesson.SetActive(true);
        goAddGroupLesson.SetActive(false);
    }

    // VIEW HISTORY ==============================================
    public void BtViewHistoryClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        string gameId = inpViewHistory.text;
        if (string.IsNullOrEmpty(gameId))
        {
            VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_ID_MISSING", VKNotifyController.TypeNotify.Error);
            return;
        }
        // The popup closes and the loading overlay shows before the history request is sent with
        // the typed id.
        Close();
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetHistoryInfoRequest(gameId);
    }

    public void BtLessonCreateFromFENClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        string FEN = inpInputFEN.text;
        if (string.IsNullOrEmpty(FEN))
        {
            VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_FEN_EMPTY", VKNotifyController.TypeNotify.Error);
            return;
        }
        Close();
        
        // Builds a lesson board holding only the FEN and stores it as JSON in
        // GameLessonManager.jsonBoard. This is the same field a board row sets from saved data
        // before LGameLesson is shown.
        DLessonBoard lesson = new DLessonBoard() { fen = FEN };
        GameLessonManager.jsonBoard = JsonMapper.ToJson(lesson);
        VKLayerController.Instance.ShowLayer("LGameLesson");
    }

    public void OnWebServiceResponse(string code, int wstatus, string data, string baseData)
    {
        VKWebServiceStatus status = (VKWebServiceStatus)wstatus;

        switch (code)
        {
            // The loading overlay is hidden whatever the status. The row is hidden only on OK.
            case "delBanCo":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_BOARD_REMOVE_SUCCESS", VKNotifyController.TypeNotify.Success);

                    // Hiding the row removes it from view without rebuilding the board list.
                    // Clearing the reference keeps a later response from acting on the same row.
                    if (uiBoardItem != null)
                    {
                        uiBoardItem.gameObject.SetActive(false);
                        uiBoardItem = null;
                    }
                }
                break;
            case "delBaiHoc":
                VKLayerController.Instance.HideLoading();
                if (status == VKWebServiceStatus.OK)
                {
                    VKNotifyController.Instance.AddNotify($"50_PopupContents/LS_LESSON_REMOVE_SUCCESS", VKNotifyController.TypeNotify.Success);

                    if (uiLessonItem != null)
                    {
                        uiLessonItem.gameObject.SetActive(false);
                        uiLessonItem = null;

                        // After a lesson is deleted, the lesson list is requested again from the
                        // server.
                        GameWebService.SendGetListBaiHocRequest();
                    }
                }
                break;
        }
    }

    public void ClearUI()
    {
        goCreateBoard.SetActive(false);
        goSelectBoard.SetActive(false);
        goSaveLesson.SetActive(false);
        goAddGroupLesson.SetActive(false);
        goSelectLesson.SetActive(false);
        goViewHistory.SetActive(false);
        goViewInputFEN.SetActive(false);
    }

    public void InitCreateBoard(Action<string> callback)
    {
        onCreateBoardCallBack = callback;
        goCreateBoard.SetActive(true);
        inpBoardName.text = "";
    }

    /// <summary>
    /// A null argument, or one with null data, is replaced by a fresh DLessonBoardServerList before
    /// it is used.
    /// </summary>
    public void InitSelectBoard(DLessonBoardServerList dLessonBoard)
    {
        if (dLessonBoard == null || dLessonBoard.data == null)
        {
            dLessonBoard = new DLessonBoardServerList();
        }
        goSelectBoard.SetActive(true);

        // The "none" placeholder shows only when there are no boards. Otherwise one row per board
        // is added under goBoardContent.
        goBoardNone.SetActive(dLessonBoard.data.Count <= 0);


        int index = 0;
        foreach (DLessonBoardServer info in dLessonBoard.data)
        {
            UILLessonPopupBoardItem uiItem = VKCommon.CreateGameObject<UILLessonPopupBoardItem>(goBoardPrefab, goBoardContent, true);
            uiItem.LoadItem(info, this);
            index++;
        }
    }

    /// <summary>
    /// The row is stored before the request so that the delBanCo response can hide it.
    /// </summary>
    public void DeleteBoard(UILLessonPopupBoardItem uiItem)
    {
        uiBoardItem = uiItem;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendDeleteBanCoRequest(uiItem.dBoard.id_chessboard);
    }

    public void InitSaveLesson(Action<string, string> callback)
    {
        onSaveLessonCallBack = callback;
        goSaveLesson.SetActive(true);

        // Loads the groups and preselects index 0.
        groups = LKnowledge._myLesson.GetGroups();
        VKCommon.LoadDropDownMenu(groups, dropLessonGroup, 0, false);
        inpLessonName.text = "";
    }

    public void SelectLesson(UILLessonPopupLessonItem uiItem)
    {
        uiLessonItem = uiItem;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetBaiHocRequest(uiItem.dLesson.id);
    }

    public void DeleteLesson(UILLessonPopupLessonItem uiItem)
    {
        uiLessonItem = uiItem;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendDeleteBaiHocRequest(uiItem.dLesson.id);
    }

    /// <summary>
    /// Called with the fetched lesson after SelectLesson's request. It relies on uiLessonItem
    /// having been set by SelectLesson.
    /// </summary>
    public void GetLessonSuccess(DLessonServer dLesson)
    {
        GameLessonManager.dLessonServer = dLesson;

        // The delete button is visible only when InitSelectLesson ran with isViewOnly false. So a
        // lesson picked from an editable list opens in DETAIL mode, and one picked from a
        // view-only list opens in VIEW_ONLY.
        if (uiLessonItem.goDelete.activeSelf)
        {
            GameLessonManager.lessonMode = LessonMode.DETAIL;
        }
        else
        {
            GameLessonManager.lessonMode = LessonMode.VIEW_ONLY;
        }
        Close();
        VKLayerController.Instance.ShowLayer("LGameLesson");
    }

    public void InitAddGroupLesson()
    {
        goSaveLesson.SetActive(false);
        goAddGroupLesson.SetActive(true);
        inpGroupLessonName.text = "";
    }

    public void InitSelectLesson(bool isViewOnly)
    {
        goSelectLesson.SetActive(true);

        int index = 0;
        // Enumerable.OrderBy is a stable sort, so ordering by name and then by groupName gives
        // lessons sorted by group, with names in order inside each group.
        var query = LKnowledge._myLesson.data
            .OrderBy(a => a.name)
            .OrderBy(a => a.groupName);

        string group = "";
        foreach (DLessonServerSub info in query)
        {
            // A title row is added whenever groupName differs from the previous lesson's. Because
            // group starts as "", lessons whose groupName is "" at the start get no title row.
            if (!group.Equals(info.groupName))
            {
                UILLessonPopupLessonGroup uiLessonGroup = VKCommon.CreateGameObject<UILLessonPopupLessonGroup>(goLessonTitlePrefab, goLessonContent, true);
                uiLessonGroup.LoadTitle(info.groupName);
                group = info.groupName;
                uiLessonGroup.transform.SetAsLastSibling();
            }

            UILLessonPopupLessonItem uiItem = VKCommon.CreateGameObject<UILLessonPopupLessonItem>(goLessonPrefab, goLessonContent, true);
            // When the list is view-only, the delete button is hidden.
            uiItem.LoadItem(info, this, (!isViewOnly));
            index++;
            uiItem.transform.SetAsLastSibling();
        }
    }

    public void InitViewHistory()
    {
        goViewHistory.SetActive(true);
        inpViewHistory.text = "";
    }

    public void InitInputFEN()
    {
        goViewInputFEN.SetActive(true);
        inpInputFEN.text = "";
    }
}
