/*
 * Acts as one row of the infinite scroll. UpdateItemData sizes the row from its LobbyData and
 * fills it with a title view or a room view borrowed from the pools, or with neither for a spacer.
 * A view already attached is reused when its kind matches; otherwise GiveBack returns whatever is
 * held before borrowing. Each row then registers with the lobby tab or the tournament, which later
 * call ReloadRoom and use RemoveItem to drop the row by its cached index.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VKSdk;
using VKSdk.UI;
using Scrmizu;

[RequireComponent(typeof(RectTransform))]
public class UILLobbyItem : MonoBehaviour, IInfiniteScrollItem
{
    public VKObjectPoolManager roomPool;
    public VKObjectPoolManager titlePool;

    public LLobby uiLobby;
    public LTournament uiTournament;

    public RectTransform rectTransform;
    public UILLobbyRoom uiRoom;
    public UILLobbyTitle uiTitle;

    /// <summary>
    /// The last data shown; RemoveItem uses its index.
    /// </summary>
    LobbyData dataCache;

    public void UpdateItemData(object data)
    {
        LobbyData _data = (LobbyData)data;

        // An active row asked to show the same LobbyData reference again does nothing.
        if (gameObject.activeSelf && dataCache != null && dataCache == _data) return;
        dataCache = _data;

        gameObject.SetActive(true);

        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, _data.size);

        if (!string.IsNullOrEmpty(_data.strTitle))
        {
            if(uiTitle != null)
            {
                uiTitle.LoadTitle(_data.strTitle);
            } else
            {
                GiveBack();
                UILLobbyTitle title = titlePool.BorrowObject<UILLobbyTitle>();
                title.LoadTitle(_data.strTitle);

                InitTitle(title);
            }
        } else if (_data.sfsRoom != null)
        {
            if(uiRoom != null)
            {
                // The name length comes from the lobby, else from the tournament, else it is 10.
                uiRoom.Init(_data.sfsRoom, this, uiLobby != null ? uiLobby.maxNameLength : uiTournament != null ? uiTournament.maxNameLength : 10);
            } else
            {
                GiveBack();
                UILLobbyRoom room = roomPool.BorrowObject<UILLobbyRoom>();
                room.Init(_data.sfsRoom, this, uiLobby != null ? uiLobby.maxNameLength : uiTournament != null ? uiTournament.maxNameLength : 10);

                InitRoom(room);
            }
        } else
        {
            GiveBack();
        }

        if (uiLobby != null)
        {
            uiLobby.tabRoom.AddLobbyItem(this);
        }else if(uiTournament != null)
        {
            uiTournament.AddMatchItem(this);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        GiveBack();
    }

    #region LOGIC -----------------
    public void InitRoom(UILLobbyRoom uiRoom)
    {
        this.uiRoom = uiRoom;
        this.uiRoom.transform.SetParent(transform);
        this.uiRoom.transform.localPosition = Vector3.zero;
    }

    public void InitTitle(UILLobbyTitle uiTitle)
    {
        this.uiTitle = uiTitle;
        this.uiTitle.transform.SetParent(transform);
        this.uiTitle.transform.localPosition = Vector3.zero;
    }

    public void ReloadRoom()
    {
        if (gameObject.activeSelf && uiRoom != null)
        {
            uiRoom.ReloadRoom();
        }
    }

    /// <summary>
    /// Relies on the owner keeping each LobbyData index equal to its position in the owner's list.
    /// </summary>
    public void RemoveItem()
    {
        if (uiLobby != null)
        {
            uiLobby.tabRoom.RemoveItem(dataCache.index);
        }
        else if (uiTournament != null)
        {
            uiTournament.RemoveMatchItem(dataCache.index);
        }
    }

    /// <summary>
    /// A view already parented under its pool's transform counts as returned, and only the
    /// reference is dropped.
    /// </summary>
    public void GiveBack()
    {
        if(uiRoom != null)
        {
            if(uiRoom.transform.parent != roomPool.transform)
            {
                roomPool.GiveBackObject(uiRoom.gameObject);
                uiRoom = null;
            }
            else
            {
                uiRoom = null;
            }
        }

        if(uiTitle != null)
        {
            if (uiTitle.transform.parent != titlePool.transform)
            {
                titlePool.GiveBackObject(uiTitle.gameObject);
                uiTitle = null;
            }
            else
            {
                uiTitle = null;
            }
        }
    }
    #endregion
}
