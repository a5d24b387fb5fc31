/*
 * Shows the in-game chat in a recycling scroll list whose item 0 is the newest message, and keeps
 * the list scrolled to that item. Scrolling runs as a single tracked coroutine that StartScroll
 * restarts and StopScroll cancels. Errors from the list view calls are caught and ignored.
 */
using System.Collections;
using System.Collections.Generic;
using Scrmizu;
using UnityEngine;
using VKSdk;
using VKSdk.Notify;

public class UILGamePlayChat : MonoBehaviour
{
    [Space(20f)]
    [Header("===========================================================")]
    public RectTransform rectChat;

    [Space(20f)]
    public InfiniteScrollRect infiniteScrollMessage;

    private IEnumerator ieScrollBottom;

    public void OnEnable()
    {
        ScrollMessageToBottom();
    }

    public void OnDestroy()
    {
        StopScroll();
    }

    public void OnDisable()
    {
        try
        {
            infiniteScrollMessage.HideAllItem();
        }
        catch
        {
        }
        StopScroll();
    }

    public void Start()
    {
        Vector2 rectSize = VKNotifyController.Instance.GetRectSize();
        if (rectSize != Vector2.zero)
        {
            // The width follows the notification area's width less 4 units; a zero size leaves the
            // current width unchanged.
            rectChat.sizeDelta = new Vector2(rectSize.x - 4f, rectChat.sizeDelta.y);
        }
    }

    public void LoadMessageInGame()
    {
        List<SfsMessage> list = null;
        if (SfsChessManager.Instance.sfsMessages != null)
        {
            // A reversed copy is loaded, so the manager's list stays unchanged and its last
            // message lands at index 0, the same slot AddMessage inserts into.
            list = new List<SfsMessage>(SfsChessManager.Instance.sfsMessages);
            list.Reverse();
        }
        else
        {
            list = new List<SfsMessage>();
        }
        infiniteScrollMessage.LoadFirstInstantiatedItemCount();
        try
        {
            infiniteScrollMessage.SetItemData(list);
        }
        catch
        {
        }
        ScrollMessageToBottom();
    }

    public void AddMessage(SfsMessage sfsMessage, bool allowScroll = true)
    {
        try
        {
            infiniteScrollMessage.InsertItemData(0, sfsMessage);
        }
        catch
        {
        }
        if (allowScroll)
        {
            ScrollMessageToBottom();
        }
    }

    public void ScrollMessageToBottom()
    {
        StartScroll();
    }

    public void ClearUI()
    {
        try
        {
            infiniteScrollMessage.ClearItemData();
        }
        catch
        {
        }
    }

    private void StartScroll()
    {
        // Unity cannot start a coroutine on an inactive object; OnEnable scrolls again once the
        // panel is shown.
        if (gameObject.activeSelf)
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
        // Waiting for the end of the frame lets the list lay out new items first, and a scroll the
        // user is dragging is not overridden.
        yield return new WaitForEndOfFrame();
        try
        {
            if (!infiniteScrollMessage.isDraging)
            {
                infiniteScrollMessage.MovePositionAt(0);
            }
        }
        catch
        {
        }
    }
}
