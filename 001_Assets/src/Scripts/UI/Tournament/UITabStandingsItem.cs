/*
 * A pooled row in the tournament standings list. Depending on its TStandingData, it hosts either a
 * group header view or a player view. Both views are borrowed from pools owned by
 * TabLTournamentStandings. UpdateItemData reuses the view it already holds when that view is still
 * parented under this row. Otherwise it returns its views with GiveBack and borrows a fresh one,
 * which Init* attaches at the row's origin.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITabStandingsItem : MonoBehaviour
{
    public TabLTournamentStandings uiTabStanding;
    public RectTransform rectTransform;


    public TStandingData mdata;

    #region ITEM
    public UITabStandingsPlayerItem uiPlayer;
    public UITabStandingsGroupItem uiGroup;
    public void UpdateItemData(TStandingData data)
    {
        // Skips the work when an active row is handed the same data object again.
        if (gameObject.activeSelf && mdata != null && mdata == data)
        {
            return;
        }

        mdata = data;
        // The row height comes from the data, so group and player rows can differ in size.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, data.size);
        // A non-empty strGroup takes priority. A player view is used only when there is no group
        // name and playerPoint is set.
        if (!string.IsNullOrEmpty(mdata.strGroup))
        {
            if (uiGroup != null)
            {
                // A held view is reused only if it is still a child of this row. If it has been
                // moved away, it is released and a new one is borrowed.
                if (uiGroup.transform.parent == transform)
                {
                    uiGroup.LoadItem(mdata.strGroup);
                    return;
                }
            }

            // Releases both views, including a player view this row may still hold, before
            // borrowing a group view.
            GiveBack();
            UITabStandingsGroupItem tmpui = uiTabStanding.groupPool.BorrowObject<UITabStandingsGroupItem>();
            tmpui.LoadItem(mdata.strGroup);
            InitGroup(tmpui);
            return ;
        }
        else if(mdata.playerPoint!=null)
        {

            if (uiPlayer != null)
            {
                if (uiPlayer.transform.parent == transform)
                {
                    uiPlayer.LoadItem(mdata.playerPoint, mdata.user, mdata.rank);
                    return;
                }
            }
            GiveBack();
            UITabStandingsPlayerItem tmpui = uiTabStanding.playerPool.BorrowObject<UITabStandingsPlayerItem>();
            tmpui.LoadItem(mdata.playerPoint, mdata.user, mdata.rank);
            InitPlayer(tmpui);
            return;
        }
        else
        {

            // With neither a group name nor a player record, the row keeps its height but shows no
            // view.
            GiveBack();
            return;
        }
    }
    private void InitPlayer(UITabStandingsPlayerItem uiPlayer)
    {
        this.uiPlayer = uiPlayer;
        uiPlayer.transform.SetParent(transform);
        // Places the borrowed view at the row's origin after reparenting.
        uiPlayer.transform.localPosition = Vector3.zero;
    }

    private void InitGroup(UITabStandingsGroupItem uiGroup)
    {
        this.uiGroup = uiGroup;
        uiGroup.transform.SetParent(transform);
        uiGroup.transform.localPosition = Vector3.zero;
    }
    /// <summary>
    /// Returns each held view to its pool unless it already sits under the pool's transform. In
    /// that case only the reference is dropped, so the same object is not given back twice.
    /// </summary>
    public void GiveBack()
    {
        if (uiPlayer != null)
        {
            if (uiPlayer.transform.parent != uiTabStanding.playerPool.transform)
            {
                uiTabStanding.playerPool.GiveBackObject(uiPlayer.gameObject);
                uiPlayer = null;
            }
            else
            {
                uiPlayer = null;
            }
        }
        if (uiGroup != null)
        {
            if (uiGroup.transform.parent != uiTabStanding.groupPool.transform)
            {
                uiTabStanding.groupPool.GiveBackObject(uiGroup.gameObject);
                uiGroup = null;
            }
            else
            {
                uiGroup = null;
            }
        }

    }
    #endregion
}
