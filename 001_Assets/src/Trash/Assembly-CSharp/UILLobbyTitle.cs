/*
 * Shows a section heading in the lobby list, using the translated NORMAL_ROOM text when the title
 * is empty.
 */
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILLobbyTitle : MonoBehaviour
{
    public Text txtTitle;

    public void LoadTitle(string title)
    {
        if(string.IsNullOrEmpty(title))
        {
            title = VKLanguage.GetI2LanguageTranslation("NORMAL_ROOM");
        }

        txtTitle.text = title;

        gameObject.SetActive(true);
    }
}
