/*
 * Shows the player's match history in pages, filtered by a play-type tab. Init and OnTabChange
 * reset isInitialized and send a history request. LoadData fills the fixed rows from each reply,
 * and on the first reply after a reset it builds the pager from total_page; page taps return
 * through OnSelectPage.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class TabLUserInfoHistory : MonoBehaviour
{
    [Space(20), Header("===========================================================")]
    public VKButtonSlide tabHistoryType;
    public VKPageController vkPageController;
    [Space(20)]
    public List<UITabHistoryItem> uiItems;
    [Space(20)]
    public Color[] cBackgrounds;
    public Color[] cTexts;
    public Sprite[] sprResults;

    /// <summary>
    /// False until the pager is built for the current filter; a filter change clears it so the page
    /// count comes from the new reply.
    /// </summary>
    private bool isInitialized = false;
    /// <summary>
    /// Filter sent with every request: 1 or 2 for tabs 1 and 2, -1 for any other tab.
    /// </summary>
    private int playtype;

    public void Init()
    {
        isInitialized = false;
        ClearUI();
        gameObject.SetActive(true);
        playtype = -1;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetHistoryListRequest(playtype);
    }

    public void LoadData(DListGameLog dListGameLog)
    {
        if(!isInitialized)
        {
            isInitialized = true;
            vkPageController.InitPage(dListGameLog.total_page, OnSelectPage);
        }
        ClearUI();
        // Rows are pre-placed and indexed by position, so a reply must hold no more entries than
        // uiItems.
        for (int i = 0; i < dListGameLog.data.Count; i++)
        {
            uiItems[i].LoadItem(dListGameLog.data[i], cBackgrounds, cTexts, sprResults);
        }
    }

    public void ClearUI()
    {
        uiItems.ForEach((a) =>
        {
            a.gameObject.SetActive(false);
        });
    }

    public void Close()
    {
        ClearUI();
        gameObject.SetActive(false);
    }

    public void OnTabChange()
    {
        isInitialized = false;
        ClearUI();
        playtype = -1;
        if (tabHistoryType.currentIndex == 1)
        {
            playtype = 1;
        }
        else if (tabHistoryType.currentIndex == 2)
        {
            playtype = 2;
        }
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendGetHistoryListRequest(playtype);
        VKAudioController.Instance.PlaySound("tabclick_1", false);
    }

    public void OnSelectPage(int page)
    {
        VKLayerController.Instance.ShowLoading();
        // Pager pages start at 1 and requests at 0, so page 3 asks for index 2.
        GameWebService.SendGetHistoryListRequest(playtype, page - 1);
        VKAudioController.Instance.PlaySound("buttonclick_1", false);
    }
}
