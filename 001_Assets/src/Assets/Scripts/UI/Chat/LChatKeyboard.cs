/*
 * Smaller quick-chat panel with preset phrases, stickers and a text field, all of which send
 * through its SendChat. Each send goes to the in-game channel and then closes the panel; there is
 * no channel selection, admin prefix or message list. The throttle reads and writes
 * LChat.lastTimeChat, so the three-second gap counts sends made from either panel.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

public class LChatKeyboard : VKLayer
{
	[Space(20), Header("===========================================================")]
	public GameObject goTextContent1;

	public GameObject goTextContent2;

	public GameObject goItemTextPrefab;

	public GameObject goEmoContent;

	public VKObjectPoolManager itemEmoPool;

	public InputField inpChat;

	[Space(20)]
	public TextAsset textDefaultAsset;

	private List<UILChatItem> uiItemEmos;

	/// <summary>
	/// Reset by SendChat only on a throttled send, so BtChatClickListener keeps the typed text in
	/// that case.
	/// </summary>
	private bool isSend;

	public override void StartLayer()
	{
		base.StartLayer();
		Init();
	}

	public override void ShowLayer()
	{
		base.ShowLayer();
	}

	public override void ReloadLayer()
	{
		base.ReloadLayer();
	}

	public override void EnableLayer()
	{
		base.EnableLayer();
	}

	public override void DisableLayer()
	{
		base.DisableLayer();
	}

	public override void HideLayer()
	{
		base.HideLayer();
		// Typed text is discarded whenever the panel is hidden, including the close after a send.
		inpChat.text = "";
	}

	public void BtChatClickListener()
	{
		VKAudioController.Instance.PlaySound("buttonclick_1");
		string text = inpChat.text.Trim();
		if (string.IsNullOrEmpty(text))
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/CT_CONTENT_MISSING", VKNotifyController.TypeNotify.Error);
			return;
		}
		isSend = true;
		SendChat(text);
		if (isSend)
		{
			inpChat.text = "";
		}
	}

	public void BtCloseClickListener()
	{
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void Init()
	{
		uiItemEmos = new List<UILChatItem>();
		List<string> texts = JsonMapper.ToObject<List<string>>(textDefaultAsset.text);
		// Same two-column split as LChat: the first Count / 2 phrases go into goTextContent1 and
		// the rest into goTextContent2.
		int half = texts.Count / 2;
		for (int i = 0; i < texts.Count; i++)
		{
			UILChatItem item = VKCommon.CreateGameObject(goItemTextPrefab, (i >= half) ? goTextContent2 : goTextContent1).GetComponent<UILChatItem>();
			item.LoadItem(SendChat, texts[i]);
		}
		LoadEmoChat();
	}

	public void LoadEmoChat()
	{
		// Returning all pooled items first keeps repeated calls from duplicating stickers.
		itemEmoPool.GiveBackAll();
		foreach (string emo in DatabaseManager._userCache.emos)
		{
			Sprite stickerById = AssetManager.Instance.GetStickerById(emo);
			UILChatItem uILChatItem = itemEmoPool.BorrowObject<UILChatItem>(goEmoContent.transform);
			uILChatItem.LoadItem(SendChat, stickerById, emo);
		}
	}

	public void SendChat(string msg)
	{
		// Uses the static timestamp on LChat rather than its own, so a message sent from LChat 2
		// seconds earlier blocks this one.
		if (LChat.lastTimeChat != DateTime.MinValue && (DateTime.Now - LChat.lastTimeChat).TotalSeconds < 3.0)
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/CT_SPAM", VKNotifyController.TypeNotify.Error);
			isSend = false;
			return;
		}
		LChat.lastTimeChat = DateTime.Now;
		SfsChessManager.Instance.SendChat(msg);
		Close();
	}
}
