/*
 * Chat panel that lists a conversation in an infinite scroll view and sends typed text, preset
 * phrases or sticker picks to the in-game, lobby or clan channel. StartLayer builds the phrase and
 * sticker buttons once, and each button holds SendChat as its callback. LoadMessage must then set
 * the channel, clan data and history before sends are routed anywhere. Every send path goes
 * through SendChat, which enforces a three-second gap using the static lastTimeChat that
 * LChatKeyboard also reads and writes. New messages go to index 0 of the scroll list, and a
 * coroutine delayed to the end of the frame moves the view back to that index.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using Scrmizu;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.Notify;
using VKSdk.UI;

public class LChat : VKLayer
{
	[Space(20), Header("===========================================================")]
	public GameObject goTextContent1;

	public GameObject goTextContent2;

	public GameObject goItemTextPrefab;

	public GameObject goEmoContent;

	public VKObjectPoolManager itemEmoPool;

	public GameObject goEmoPatchContent;

	public GameObject goItemEmoPatchPrefab;

	[Space(20)]
	public InfiniteScrollRect infiniteScrollMessage;

	[Space(20)]
	public InputField inpChat;

	public GameObject goBubble;

	public GameObject goBubbleTick;

	[Space(20)]
	public TextAsset textDefaultAsset;

	private List<UILChatItem> uiItemEmos;

	/// <summary>
	/// Set by LoadMessage; when true, a routed send closes the layer.
	/// </summary>
	private bool closeAfterSend;

	private string clanId;

	private bool isClanMaster;

	/// <summary>
	/// Handle of the pending scroll coroutine, kept so StopScroll can cancel it; null when none is
	/// running.
	/// </summary>
	private IEnumerator ieScrollBottom;

	private ChatUIPosition chatPosition;

	/// <summary>
	/// Cleared by SendChat when the throttle rejects a message, so BtChatClickListener knows
	/// whether to keep the typed text.
	/// </summary>
	private bool isSend;

	/// <summary>
	/// Shared across chat layers; MinValue means nothing has been sent yet, which lets the first
	/// message skip the throttle.
	/// </summary>
	public static DateTime lastTimeChat = DateTime.MinValue;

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
		// Any exception from clearing the list is swallowed so the scroll stop and input reset
		// below still run.
		try
		{
			infiniteScrollMessage.ClearItemData();
		}
		catch
		{
		}
		StopScroll();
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
		// Set before SendChat, which resets it only on a throttled send; in that case the input is
		// left intact for a retry.
		isSend = true;
		SendChat(text);
		if (isSend)
		{
			inpChat.text = "";
		}
	}

	public void BtBubbleClickListener()
	{
		DatabaseManager._setting.bubbleOn = !DatabaseManager._setting.bubbleOn;
		DatabaseManager.Instance.SaveLocalData();
		goBubbleTick.SetActive(DatabaseManager._setting.bubbleOn);
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void BtCloseClickListener()
	{
		Close();
		VKAudioController.Instance.PlaySound("buttonclick_1");
	}

	public void Init()
	{
		// The bubble toggle stays hidden until LoadMessage opens the panel in the in-game
		// position.
		goBubble.SetActive(value: false);
		goBubbleTick.SetActive(DatabaseManager._setting.bubbleOn);
		uiItemEmos = new List<UILChatItem>();
		List<string> texts = JsonMapper.ToObject<List<string>>(textDefaultAsset.text);
		// Phrases are split into two columns: with 7 entries half is 3, so indices 0–2 go to the
		// first content and 3–6 to the second.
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
		// Pooled items are returned first so that reloading after the sticker list changes does
		// not stack duplicates.
		itemEmoPool.GiveBackAll();
		foreach (string emo in DatabaseManager._userCache.emos)
		{
			Sprite stickerById = AssetManager.Instance.GetStickerById(emo);
			UILChatItem uILChatItem = itemEmoPool.BorrowObject<UILChatItem>(goEmoContent.transform);
			uILChatItem.LoadItem(SendChat, stickerById, emo);
		}
	}

	public void LoadMessage(ChatUIPosition pos, List<SfsMessage> sfsListMessages, bool isCloseAfterSend, string clanId = "", bool isClanMaster = false)
	{
		goBubble.SetActive(pos == ChatUIPosition.INGAME);
		closeAfterSend = isCloseAfterSend;
		chatPosition = pos;
		this.clanId = clanId;
		this.isClanMaster = isClanMaster;
		List<SfsMessage> list;
		// The copy is reversed so the input's last element lands at index 0, which is the slot
		// AddMessage inserts into and the scroll target; the caller's list is not reordered.
		if (sfsListMessages != null)
		{
			list = new List<SfsMessage>(sfsListMessages);
			list.Reverse();
		}
		else
		{
			list = new List<SfsMessage>();
		}
		infiniteScrollMessage.SetItemData(list);
		ScrollMessageToBottom();
	}

	public void AddMessage(SfsMessage sfsMessage, bool allowScroll = true)
	{
		infiniteScrollMessage.InsertItemData(0, sfsMessage);
		if (allowScroll)
		{
			ScrollMessageToBottom();
		}
	}

	public void ScrollMessageToBottom()
	{
		StartScroll();
	}

	public void SendChat(string msg)
	{
		// Example: a send at 10:00:00 followed by one at 10:00:02 is 2 seconds apart and is
		// rejected; lastTimeChat is not updated on rejection, so a try at 10:00:03 passes.
		if (lastTimeChat != DateTime.MinValue && (DateTime.Now - lastTimeChat).TotalSeconds < 3.0)
		{
			VKNotifyController.Instance.AddNotify("50_PopupContents/CT_SPAM", VKNotifyController.TypeNotify.Error);
			isSend = false;
			return;
		}
		lastTimeChat = DateTime.Now;
		// Messages carrying this fixed prefix are passed on with the prefix removed, and they skip
		// channel routing and closeAfterSend.
		if (msg.StartsWith("~@行政:090:"))
		{
			SfsChessManager.Instance.SendAdminNotify(msg.Replace("~@行政:090:", ""));
			return;
		}
		// Positions not listed here send nothing, though the throttle time above is already
		// recorded.
		switch (chatPosition)
		{
		case ChatUIPosition.INGAME:
			SfsChessManager.Instance.SendChat(msg);
			break;
		case ChatUIPosition.INLOBBY:
			SfsChessManager.Instance.SendChatLobby(msg);
			break;
		case ChatUIPosition.INCLAN:
			SfsChessManager.Instance.SendChatClan(msg, clanId, isClanMaster);
			break;
		}
		if (closeAfterSend)
		{
			Close();
		}
	}

	public void ChangeEmoPatch(UILChatPatchItem item)
	{
	}

	private void StartScroll()
	{
		// Coroutines cannot start on an inactive object, so scrolling is skipped while the panel
		// is hidden; the previous request is cancelled so only one is pending.
		if (base.gameObject.activeSelf)
		{
			StopScroll();
			ieScrollBottom = IEScrollBottom();
			StartCoroutine(ieScrollBottom);
		}
	}

	private void StopScroll()
	{
		if (ieScrollBottom != null)
		{
			StopCoroutine(ieScrollBottom);
			ieScrollBottom = null;
		}
	}

	private IEnumerator IEScrollBottom()
	{
		// Waiting for the end of the frame lets the list lay out newly inserted items first; the
		// move is dropped while the user is dragging so it does not fight their scroll.
		yield return new WaitForEndOfFrame();
		if (!infiniteScrollMessage.isDraging)
		{
			infiniteScrollMessage.MovePositionAt(0);
		}
	}
}
