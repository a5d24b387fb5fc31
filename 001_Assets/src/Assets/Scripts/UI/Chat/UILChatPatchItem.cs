/*
 * Button for one emoji group that shows its display name and icon and, when tapped, hands itself
 * to the owning LChat's ChangeEmoPatch.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILChatPatchItem : MonoBehaviour
{
	public Text txtPatchName;

	public Image imgEmoDefault;

	private LChat lChat;

	[HideInInspector]
	public string patchName;

	public void LoadItem(LChat lChat, Sprite spr, string patchName, string patchDisplayName)
	{
		this.lChat = lChat;
		this.patchName = patchName;
		txtPatchName.text = patchDisplayName;
		imgEmoDefault.sprite = spr;
	}

	public void ButtonPatchClickListener()
	{
		lChat.ChangeEmoPatch(this);
	}
}
