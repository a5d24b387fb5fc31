/*
 * Title row for a lesson group in the select-lesson list. An empty or null title is replaced with
 * a fixed default before the row is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILLessonPopupLessonGroup : MonoBehaviour
{
    public Text txtTitle;
    public void LoadTitle(string title)
    {
        if (string.IsNullOrEmpty(title))
        {
            title = "Mặc định";
        }
        txtTitle.text = title;
        gameObject.SetActive(true);
    }
}
