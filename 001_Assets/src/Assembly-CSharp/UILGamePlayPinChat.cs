/*
 * Shows a pinned chat line and opens its stored link when tapped; HidePinChat only hides it.
 */
using TMPro;
using UnityEngine;
using VKSdk;

public class UILGamePlayPinChat : MonoBehaviour
{
    public TMP_Text txtPin;

    private string link;

    public void ShowPinChat(string content, string link)
    {
        // The link is kept for the click handler until the next ShowPinChat.
        this.link = link;
        txtPin.text = content;
        gameObject.SetActive(value: true);
    }

    public void HidePinChat()
    {
        gameObject.SetActive(value: false);
    }

    public void BtPinChatClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKCommon.OpenLink(link);
    }
}
