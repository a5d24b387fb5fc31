/*
 * One tappable quick-chat button, either a localized phrase or a sticker, that hands its message
 * to the callback given at load time.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;

public class UILChatItem : MonoBehaviour
{
	public TMP_Text txtText;

	public Image imgEmo;

	private Action<string> actionSendChat;

	private string emoName;

	public void LoadItem(Action<string> callback, string text)
	{
		actionSendChat = callback;
		// The phrase is a key under 99_ChatDefaults; the translated text shown here is also what
		// gets sent.
		txtText.text = VKLanguage.GetI2LanguageTranslation("99_ChatDefaults/" + text);
		base.gameObject.SetActive(value: true);
	}

	public void LoadItem(Action<string> callback, Sprite spr, string emoName)
	{
		actionSendChat = callback;
		this.emoName = emoName;
		imgEmo.sprite = spr;
		base.gameObject.SetActive(value: true);
	}

	public void ButtonItemClickListener()
	{
		if (actionSendChat != null)
		{
			// The branch depends on whether the prefab wires txtText, not on which LoadItem was
			// called; a sticker named x sends @emo:x.
			if (txtText != null)
			{
				actionSendChat(txtText.text);
			}
			else
			{
				actionSendChat("@emo:" + emoName);
			}
			VKAudioController.Instance.PlaySound("buttonclick_1");
		}
	}
}
