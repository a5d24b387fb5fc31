/*
 * Builds a collapsible lesson list. LoadAllLesson groups lesson records by groupName into pooled
 * group rows, and selecting a group places pooled lesson rows directly after it in the same
 * container. Rows are reused by index, and rows that are not needed are hidden rather than
 * removed. The edit and delete flags switch rows between showing progress and showing editing
 * buttons. The lesson handlers store the chosen row in uiLessonItem and then send a web request.
 * Init must run before any loading, because it creates the two pools.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILKnowledgeContent : MonoBehaviour
{
    [Space(20)] public LKnowledge _knowledge;

    [Space(20)] public Text txtLessonTitle;
    [Space(20)] public GameObject goLessonTitle;

    [Space(20)] public GameObject goLessonEmpty;
    [Space(20)] public GameObject goGroupPrefab;

    public GameObject goLessonPrefab;
    public GameObject goGroupContent;

    [Space(20)] public RectTransform rectLessonContent;

    public List<UILKnowledgeGroup> uiGroups;
    public List<UILKnowledgeLesson> uiLessons;
    public bool allowShowEdit;
    public bool allowShowDelete;
    public UILKnowledgeGroup uiGroupCurrent;
    public UILKnowledgeLesson uiLessonItem;

    /// <summary>
    /// Set by each LoadAllLesson call and invoked by the back button without a null check.
    /// </summary>
    private System.Action actionBack;

    #region ==========ACTION==========

    public void BtBackListLessonClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        actionBack.Invoke();
    }

    #endregion

    public void Init()
    {
        uiGroups = new List<UILKnowledgeGroup>();
        uiLessons = new List<UILKnowledgeLesson>();
    }

    #region ==========GROUP==========

    public void LoadAllLesson(DLessonServerList lsData, bool isModify, bool isDelete, string title,
        System.Action actionBack)
    {
        this.actionBack = actionBack;
        allowShowEdit = isModify;
        allowShowDelete = isDelete;
        gameObject.SetActive(true);

        // Without a title, the header is hidden and the content's top edge moves to 0. With a
        // title, the top edge sits 80 units lower to make room for the header.
        if (string.IsNullOrEmpty(title))
        {
            goLessonTitle.SetActive(false);
            rectLessonContent.offsetMax = new Vector2(rectLessonContent.offsetMax.x,
                0);
        }
        else
        {
            goLessonTitle.SetActive(true);
            txtLessonTitle.text = title;
            rectLessonContent.offsetMax = new Vector2(rectLessonContent.offsetMax.x,
                -80);
        }


        // Groups are sorted by name. The lessons inside each group keep their input order until
        // LoadLesson sorts them.
        List<DLessonServerGroup> dLessonServerGroups =
            lsData.data.GroupBy(a => a.groupName)
                .Select(b => new DLessonServerGroup
                    {groupName = b.Key, count = b.Count(), lessons = b.ToList()}).ToList();
        dLessonServerGroups = dLessonServerGroups.OrderBy(a => a.groupName).ToList();

        // All pooled group rows are hidden first, so rows left over from a longer earlier list
        // stay hidden.
        uiGroups.ForEach(a => { a.gameObject.SetActive(false); });

        UILKnowledgeGroup uiGroupNone = null;
        for (int i = 0; i < dLessonServerGroups.Count; i++)
        {
            if (dLessonServerGroups[i].count > 0)
            {
                UILKnowledgeGroup uiKnowledgeGroup = null;
                if (i < uiGroups.Count)
                {
                    uiKnowledgeGroup = uiGroups[i];
                }
                else
                {
                    uiKnowledgeGroup = VKCommon.CreateGameObject<UILKnowledgeGroup>(goGroupPrefab, goGroupContent, true);
                    uiGroups.Add(uiKnowledgeGroup);
                }

                uiKnowledgeGroup.LoadGroup(dLessonServerGroups[i], this);
                // The first group whose isDone is false opens automatically. If every shown group
                // is done, none opens.
                if (uiGroupNone == null && !uiKnowledgeGroup.isDone)
                {
                    uiGroupNone = uiKnowledgeGroup;
                }
            }
        }

        if (uiGroupNone != null)
        {
            SelectGroup(uiGroupNone);
        }

        goLessonEmpty.SetActive(lsData.data == null || lsData.data.Count <= 0);
    }

    public void SelectGroup(UILKnowledgeGroup uiGroup)
    {
        if (uiGroupCurrent != null)
        {
            // Clicking the open group a second time closes it by hiding all lesson rows.
            if (uiGroupCurrent == uiGroup)
            {
                uiGroupCurrent = null;
                uiLessons.ForEach(a => { a.gameObject.SetActive(false); });
                return;
            }
        }

        if (uiGroupCurrent == null || uiGroupCurrent != uiGroup)
        {
            uiGroupCurrent = uiGroup;
            uiLessons.ForEach(a => { a.gameObject.SetActive(false); });
            // Active groups are moved to the end one by one in list order, and the lessons are
            // inserted right after the selected group. With groups A, B and C and B selected, the
            // order becomes A, B, B's lessons, C.
            for (int i = 0; i < uiGroups.Count; i++)
            {
                if (uiGroups[i].gameObject.activeSelf)
                {
                    uiGroups[i].transform.SetAsLastSibling();
                    if (uiGroups[i] == uiGroupCurrent)
                    {
                        LoadLesson(uiGroup.dLessonGroup.lessons);
                    }
                }
            }
        }
    }

    #endregion

    #region ==========LESSON==========

    private void LoadLesson(List<DLessonServerSub> lessons)
    {
        // Sorting happens on a new list, so the group's stored list keeps its original order.
        lessons = lessons.OrderBy(a => a.name).ToList();
        for (int i = 0; i < lessons.Count; i++)
        {
            UILKnowledgeLesson uiKnowledgeLesson = null;
            if (i < uiLessons.Count)
            {
                uiKnowledgeLesson = uiLessons[i];
            }
            else
            {
                uiKnowledgeLesson = VKCommon.CreateGameObject<UILKnowledgeLesson>(goLessonPrefab, goGroupContent, true);
                uiLessons.Add(uiKnowledgeLesson);
            }

            uiKnowledgeLesson.LoadItem(lessons[i], this);
            // Moving each row to the end keeps the lessons in sorted order directly after the
            // group that was placed just before this call.
            uiKnowledgeLesson.transform.SetAsLastSibling();
        }
    }

    /// <summary>
    /// Refreshes progress bars and check marks in place, without rebuilding any rows, so they
    /// reflect the current lessonDone cache.
    /// </summary>
    public void ReloadGroupAndLesson()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (uiGroups != null)
        {
            uiGroups.ForEach(a => { a.ReloadProgress(); });
        }

        if (uiLessons != null)
        {
            uiLessons.ForEach(a => { a.ReloadLessonDone(); });
        }
    }

    #endregion


    /// <summary>
    /// Closes any open group and hides every pooled row. The rows stay in the pools so they can be
    /// reused.
    /// </summary>
    public void ClearUI()
    {
        uiGroupCurrent = null;
        uiGroups.ForEach(a => { a.gameObject.SetActive(false); });
        uiLessons.ForEach(a => { a.gameObject.SetActive(false); });

        gameObject.SetActive(false);
    }


    public void SelectLesson(UILKnowledgeLesson uiItem)
    {
        uiLessonItem = uiItem;
        // Viewing and editing send the same request and differ only in the lessonMode that is set
        // beforehand.
        GameLessonManager.lessonMode = LessonMode.VIEW_ONLY;
        VKSdk.UI.VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetBaiHocRequest(uiItem.dLesson.id);
    }

    public void EditLesson(UILKnowledgeLesson uiItem)
    {
        uiLessonItem = uiItem;
        GameLessonManager.lessonMode = LessonMode.CREATE;
        VKSdk.UI.VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetBaiHocRequest(uiItem.dLesson.id);
    }

    public void DeleteLesson(UILKnowledgeLesson uiItem)
    {
        uiLessonItem = uiItem;
        VKSdk.UI.VKLayerController.Instance.ShowLoading();
        GameWebService.SendDeleteBaiHocRequest(uiItem.dLesson.id);
    }
}
