/*
 * Shows one lesson row. Clicking the row opens the lesson, and the edit and delete buttons, which
 * are shown according to the owner's flags, forward to UILKnowledgeContent. A check mark shows
 * whether the lesson is finished.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILKnowledgeLesson : MonoBehaviour
{
    public Text txtName;
    public GameObject goCheck;
    public GameObject goBtDelete;
    public GameObject goBtEdit;
    public DLessonServerSub dLesson;

    private UILKnowledgeContent uiContent;

    public void LoadItem(DLessonServerSub lesson, UILKnowledgeContent uiContent)
    {
        dLesson = lesson;
        this.uiContent = uiContent;
        txtName.text = lesson.name;
        gameObject.SetActive(true);
        goBtDelete.SetActive(uiContent.allowShowDelete);
        goBtEdit.SetActive(uiContent.allowShowEdit);
        ReloadLessonDone();
    }

    public void ReloadLessonDone()
    {
        // The check mark appears only on an active row outside edit or delete mode, and only when
        // the user cache's lessonDone contains this lesson's id.
        if (gameObject.activeSelf && !(uiContent.allowShowDelete || uiContent.allowShowEdit))
        {
            goCheck.SetActive(DatabaseManager._userCache.lessonDone.Contains(dLesson.id));
        }
        else
        {
            goCheck.SetActive(false);
        }
    }


    #region ==========ACTION==========

    public void BtItemClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        uiContent.SelectLesson(this);
    }

    public void BtEditClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        uiContent.EditLesson(this);
    }

    public void BtDeleteClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        // Deletion waits for a confirmation popup, and DeleteLesson runs only when OK is chosen.
        LPopup.OpenPopup("REMOVE_LESSON", "50_PopupContents/LS_REMOVE_LESSON_CONFIRM",
            "OK", "CANCEL", delegate(bool isOk)
            {
                if (isOk)
                {
                    uiContent.DeleteLesson(this);
                }
            }, false);
    }

    #endregion
}
