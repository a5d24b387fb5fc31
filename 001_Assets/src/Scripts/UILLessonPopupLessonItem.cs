/*
 * One row in the lesson popup's lesson list. It shows the name, plus the raw created text in
 * parentheses when present. A click asks LLessonPopup to fetch the lesson. Delete, after
 * confirmation, asks it to remove the lesson.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILLessonPopupLessonItem : MonoBehaviour
{
    public Text txtName;
    public GameObject goDelete;
    public DLessonServerSub dLesson;

    private LLessonPopup uiLayer;

    public void LoadItem(DLessonServerSub lesson, LLessonPopup layer, bool showDelete)
    {
        this.dLesson = lesson;
        this.uiLayer = layer;
        if (string.IsNullOrEmpty(lesson.created))
        {
            txtName.text = lesson.name;
        }
        else
        {
            txtName.text = lesson.name + $" ({lesson.created})";
        }
        // The visibility of goDelete is also read by LLessonPopup.GetLessonSuccess to choose
        // DETAIL or VIEW_ONLY mode, so this flag decides more than the button.
        goDelete.SetActive(showDelete);
        gameObject.SetActive(true);
    }

    public void BtItemClickListener()
    {
        uiLayer.SelectLesson(this);
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }

    public void BtDeleteClickListener()
    {
        LPopup.OpenPopup("REMOVE_LESSON", $"50_PopupContents/LS_REMOVE_LESSON_CONFIRM", "OK", "CANCEL", (isOk) =>
        {
            if (isOk)
            {
                // Runs only when OK is chosen. The popup stores this row and hides it once the
                // server confirms the deletion.
                uiLayer.DeleteLesson(this);
            }
        });
        VKAudioController.Instance.PlaySound("buttonclick_1");
    }
}
