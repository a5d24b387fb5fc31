/*
 * Acts as one infinite-scroll row of the match tab. It sizes itself from a TMatchData and holds at
 * most one child widget: a round title from roundPool or a match from matchPool. A child of the
 * right kind is reloaded in place; otherwise the current one is given back before a new one is
 * borrowed and placed at the row's origin. Rows with neither a title nor a match, such as the
 * trailing spacer, hold no child.
 */
using Scrmizu;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UITabMatchItem : MonoBehaviour, IInfiniteScrollItem
{
    public TabLTournamentMatch uiTabMatch;

    public RectTransform rectTransform;

    public UITabMatchMatchItem uiMatch;
    public UITabMatchGroupItem uiRound;

    public int index;

    private TMatchData dataCache;

    #region Infinite Scroll

    public void UpdateItemData(object data)
    {
        TMatchData cache = (TMatchData)data;

        // The same data object on an active row is skipped, so repeated updates do not reload it.
        if (gameObject.activeSelf && dataCache != null && dataCache == cache)
            return;

        dataCache = cache;

        gameObject.SetActive(true);

        // Only the height changes; the width keeps its value.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, cache.size);

        index = cache.index;

        if (!string.IsNullOrEmpty(cache.strTitle))
        {
            if (uiRound != null)
                uiRound.LoadTitle(cache.strTitle);
            else
            {
                GiveBack();
                UITabMatchGroupItem uiCache = uiTabMatch.roundPool.BorrowObject<UITabMatchGroupItem>();
                uiCache.LoadTitle(cache.strTitle);
                InitRound(uiCache);
            }
        }
        else
        if (cache.match != null)
        {
            if (uiMatch != null)
                uiMatch.LoadItem(cache.match);
            else
            {
                GiveBack();
                UITabMatchMatchItem uiCache = uiTabMatch.matchPool.BorrowObject<UITabMatchMatchItem>();
                uiCache.LoadItem(cache.match);
                // Name length is capped only when a match widget is first borrowed, not when one
                // is reloaded.
                uiCache.uiPlayer1.UpdateMaxNameLength(uiTabMatch.uiTournament.maxNameLengthV2);
                uiCache.uiPlayer2.UpdateMaxNameLength(uiTabMatch.uiTournament.maxNameLengthV2);
                InitMatch(uiCache);
            }
        }
        else
        {
            GiveBack();
        }
    }

    public void Hide()
    {
        
        gameObject.SetActive(false);
        GiveBack();
    }

    #endregion

    public void InitMatch(UITabMatchMatchItem uiMatch)
    {
        this.uiMatch = uiMatch;
        uiMatch.transform.SetParent(transform);
        uiMatch.transform.localPosition = Vector3.zero;
    }

    public void InitRound(UITabMatchGroupItem uiRound)
    {
        this.uiRound = uiRound;
        uiRound.transform.SetParent(transform);
        uiRound.transform.localPosition = Vector3.zero;
    }

    public void GiveBack()
    {
        if (uiMatch != null)
        {
            // A child already parented under its pool is only forgotten, not given back again.
            if (uiMatch.transform.parent != uiTabMatch.matchPool.transform)
            {
                uiTabMatch.matchPool.GiveBackObject(uiMatch.gameObject);
                uiMatch = null;
            }
            else
                uiMatch = null;            
        }

        if (uiRound != null)
        {
            if (uiRound.transform.parent != uiTabMatch.roundPool.transform)
            {
                uiTabMatch.roundPool.GiveBackObject(uiRound.gameObject);
                uiRound = null;
            }
            else
                uiRound = null;
        }
    }
}
