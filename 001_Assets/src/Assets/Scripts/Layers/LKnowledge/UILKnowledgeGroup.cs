/*
 * Shows one group header in the lesson list. LoadGroup binds a DLessonServerGroup and its owning
 * UILKnowledgeContent. ReloadProgress shows a done/total count and a fill bar, or blanks both in
 * edit or delete mode. A click toggles the group through the owner's SelectGroup.
 */
using Scrmizu;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILKnowledgeGroup : MonoBehaviour
{
    public Text txtTitle;

    public Text txtCount;
    public Image imgProgress;

    public DLessonServerGroup dLessonGroup;
    public UILKnowledgeContent uiContent;
    public bool isDone;

    public void LoadGroup(DLessonServerGroup dLessonGroup, UILKnowledgeContent uiContent)
    {
        this.dLessonGroup = dLessonGroup;
        this.uiContent = uiContent;
        if (string.IsNullOrEmpty(dLessonGroup.groupName))
        {
            // An empty group name is replaced with the translated DEFAULT text on the data object
            // itself, so later reads see the replacement.
            dLessonGroup.groupName = VKLanguage.GetI2LanguageTranslation("DEFAULT");
        }

        txtTitle.text = dLessonGroup.groupName;
        gameObject.SetActive(true);
        ReloadProgress();
    }

    public void ReloadProgress()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (uiContent.allowShowDelete || uiContent.allowShowEdit)
        {
            imgProgress.fillAmount = 0;
            txtCount.text = "";
        }
        else
        {
            // With 3 of 4 lessons done, this shows "(3/4)", sets the fill to 0.75 and leaves
            // isDone false. isDone is only updated in this branch.
            int lessonDone = dLessonGroup.GetLessonDone(DatabaseManager._userCache.lessonDone);
            txtCount.text = "(" + lessonDone + "/" + dLessonGroup.count + ")";
            isDone = lessonDone >= dLessonGroup.count;
            imgProgress.fillAmount = (float) lessonDone / dLessonGroup.count;
        }
    }

    #region ==========ACTION==========

    public void BtItemClickListener()
    {
        uiContent.SelectGroup(this);
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }

    #endregion
}
