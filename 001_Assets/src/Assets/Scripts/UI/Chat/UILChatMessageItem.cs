using Scrmizu;
using UnityEngine;
using UnityEngine.UI;

// A row of the chat lists (LChat, UILGamePlayChat): the sender's name and the message, or the sticker it names.
public class UILChatMessageItem : MonoBehaviour, IInfiniteScrollItem
{
	public Text txtName;

	public Text txtMessage;

	public Image imgEmo;

	public void UpdateItemData(object data)
	{
		SfsMessage sfsMessage = (SfsMessage)data;
		Sprite spriteEmo = ThisGameManager.Instance.GetEmoSpriteFromMessage(sfsMessage.message);
		txtName.text = sfsMessage.displayName;
		txtMessage.text = (spriteEmo != null) ? "" : sfsMessage.message;
		imgEmo.sprite = spriteEmo;
		imgEmo.gameObject.SetActive(spriteEmo != null);
		base.gameObject.SetActive(value: true);
	}

	public void Hide()
	{
		base.gameObject.SetActive(value: false);
	}
}
