/*
 * Runs the tournament lobby with two lists chosen by a tab slide. Position 0 shows tournaments in
 * a VKInfiniteScroll with fixed 185-high rows; any other position shows LTournament's _lobbyDatas
 * in an InfiniteScrollRect. OpenTab subscribes the fill and height handlers and requests the
 * tournament list, which LoadTournamentData receives. Close removes those handlers, so each
 * OpenTab needs a matching Close or they are added twice. Lobby items register through AdMatchItem
 * so ReloadListMatch can refresh them.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using Scrmizu;

public class TabLTournamentMenu : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public LTournament uiTournament;

    [Space(20)]
    public VKButtonSlide vkListTab;

    [Space(40)]
    [Header("TOURNAMENT")]
    public VKInfiniteScroll _tournamentScroll;

    [Space(40)]
    [Header("MATCH")]
    public VKObjectPoolManager roomPool;
    public VKObjectPoolManager titlePool;
    [Space(20)]
    public InfiniteScrollRect _matchScroll;
    [Space(20)]
    public GameObject goMatchNotify;

    /// <summary>
    /// Tournament list that OnFillItem reads by row index; it is replaced on each
    /// LoadTournamentData.
    /// </summary>
    public List<DTournamentItem> dItems;
    public List<UILLobbyItem> uiMatchItems;
    #region UI Events

    public void BtChatClickListener()
    {
        // When SfsChessManager has no _sfs object, the click is ignored, with no sound or loading.
        if (SfsChessManager.Instance._sfs == null) return;

        VKAudioController.Instance.PlaySound("buttonclick_1");
        VKLayerController.Instance.ShowLoading();

        SfsChessManager.Instance.SendGetChatLobby();
    }

    #endregion

    #region Override Functions

    public void OnListTabChange()
    {
        _tournamentScroll.gameObject.SetActive(vkListTab.currentIndex == 0);
        _matchScroll.gameObject.SetActive(vkListTab.currentIndex != 0);

        if (vkListTab.currentIndex != 0)
            LoadMatchList();
    }

    #endregion

    #region Public Functions

    public void OpenTab()
    {
        if (uiMatchItems == null)
            uiMatchItems = new List<UILLobbyItem>();

        _tournamentScroll.OnFill += OnFillItem;
        _tournamentScroll.OnHeight += OnHeightItem;

        gameObject.SetActive(true);

        vkListTab.Init(0);
        _tournamentScroll.gameObject.SetActive(true);

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendTournamentListRequest();
    }

    public void ClearUI()
    {
        _tournamentScroll.RecycleAll();
        // The match list is cleared only while its scroll is shown.
        if (_matchScroll.gameObject.activeSelf)
            _matchScroll.ClearItemData();

        uiMatchItems.Clear();
    }

    public void Close()
    {
        _tournamentScroll.OnFill -= OnFillItem;
        _tournamentScroll.OnHeight -= OnHeightItem;

        ClearUI();

        _tournamentScroll.gameObject.SetActive(false);
        _matchScroll.gameObject.SetActive(false);

        gameObject.SetActive(false);
    }

    public void LoadTournamentData(List<DTournamentItem> dItems)
    {
        this.dItems = dItems;
        _tournamentScroll.RecycleAll();

        // A null or empty list leaves the scroll recycled and empty.
        if (dItems != null && dItems.Count > 0)
            _tournamentScroll.InitData(dItems.Count);
    }

    private void OnFillItem(int index, GameObject item)
    {
        item.GetComponent<UITabMenuItem>().LoadItem(dItems[index], uiTournament);
    }

    private int OnHeightItem(int index)
    {
        return 185;
    }

    #endregion

    #region Match

    public void LoadMatchList()
    {
        // The match-list methods do nothing while the match scroll is hidden.
        if (!_matchScroll.gameObject.activeSelf)
            return;

        VKAnalytics.TrackFirst("first_view_tournamentlist");
        // The position is read before the data is replaced and restored afterwards, so a refresh
        // does not jump back to the top.
        float oldPosition = _matchScroll.CurrentPosition;
        _matchScroll.SetItemData(uiTournament._lobbyDatas);
        _matchScroll.MovePosition(oldPosition);
    }

    public void ReloadListMatch()
    {
        if (!_matchScroll.gameObject.activeSelf)
            return;

        uiMatchItems.ForEach(a =>
        {
            a.ReloadRoom();
        });
    }

    public void RemoveMatchItem(int index)
    {
        if (!_matchScroll.gameObject.activeSelf)
            return;

        // Any exception from removing the item is discarded.
        try
        {
            _matchScroll.RemoveAtItemData(index);
        }
        catch { }
    }

    public void AdMatchItem(UILLobbyItem uiItem)
    {
        if (!_matchScroll.gameObject.activeSelf)
            return;
        // Each lobby item is kept once, however often it is added.
        if (!uiMatchItems.Contains(uiItem))
        {
            uiMatchItems.Add(uiItem);
        }        
    }

    public void ShowNotify(bool isShow)
    {
        goMatchNotify.SetActive(isShow);
    }

    #endregion
}
