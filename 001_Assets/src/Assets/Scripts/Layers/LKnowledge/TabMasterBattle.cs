/*
 * Runs a tab with two panels: a scrolling list of masters, and for one chosen master a header with
 * ratings and win rates above a paged scroll of that master's matches. OpenTab shows the masters
 * cached in LKnowledge, or asks the server when that cache is empty. ShowMatch switches panels
 * and, for a new master, requests match page 0 and the first statistic. Replies come back through
 * LoadMatchs and LoadWinRate, which share state in page, dMatchs and the two statistic fields.
 * goTextMore is lent to match rows as a load-more control and taken back in Close.
 */
using System.Collections.Generic;
using Scrmizu;
using TMPro;
using UnityEngine;
using VKSdk.UI;

public class TabMasterBattle : MonoBehaviour
{
    [Space(20)] public LKnowledge _knowledge;

    [Space(20)] public GameObject goMaster;
    public GameObject goMatch;

    [Space(40)] [Header("MASTER")] public InfiniteScrollRect _masterScroll;

    [Space(40)] [Header("MATCH")] public UIPlayerInfo uiPlayerInfo;
    public TMP_Text txtChessRank;
    public TMP_Text txtChessWinRate;
    public TMP_Text txtChessUpRank;
    public TMP_Text txtChessUpWinRate;
    [Space(20)] public InfiniteScrollRect _matchScroll;

    /// <summary>
    /// These arrays are indexed by match result the same way the row items pick it: 0 when the
    /// match is neither a loss nor a draw, 1 for a loss and 2 for a draw, so each array needs three
    /// entries.
    /// </summary>
    [Space(20)] public Color[] cBackgrounds;
    public Color[] cTexts;
    public Sprite[] sprResults;

    [Space(20)] public GameObject goTextMore;

    /// <summary>
    /// The master whose matches are shown. ShowMatch compares it by reference, and its userid is
    /// used for each story, match and statistic request.
    /// </summary>
    private DMaster dMasterLast;
    private int page;
    private DUserStatistic sttCoNgua;
    private DUserStatistic sttCoUp;
    /// <summary>
    /// All match items received so far, in scroll order, including a trailing placeholder while
    /// more pages remain.
    /// </summary>
    private List<DListGameLogItem> dMatchs;

    private bool isMatchFirst;

    #region ==========ACTION============

    public void BtBackClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        _knowledge.OpenTabLessonAll();
    }

    public void BtBackMatchClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);
        LoadMaster(null);
    }

    public void BtMasterInfoClickListener()
    {
        VKSdk.VKAudioController.Instance.PlaySound("buttonclick_1", false);

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendUserStoryRequest(dMasterLast.userid);
    }

    #endregion
    #region ==========ACTION============

    public void OpenTab()
    {
        gameObject.SetActive(true);
        if (LKnowledge._masterBattles != null && LKnowledge._masterBattles.Count > 0)
        {
            LoadMaster(LKnowledge._masterBattles);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        GameWebService.SendBestMacthPlayerList();
    }

    public void ClearUI()
    {
        if (goMaster.activeSelf)
        {
            try
            {
                _masterScroll.ClearItemData();
            }
            catch
            {
            }
            goMaster.SetActive(false);
        }

        if (goMatch.activeSelf)
        {
            try
            {
                _matchScroll.ClearItemData();
            }
            catch
            {
            }
            goMatch.SetActive(false);
        }

        dMasterLast = null;
        sttCoNgua = null;
        sttCoUp = null;
    }

    public void Close()
    {
        // Takes goTextMore back from whichever match row holds it, so it is hidden and parented to
        // this tab again before the rows are cleared.
        goTextMore.gameObject.SetActive(false);
        goTextMore.transform.SetParent(transform);

        ClearUI();
        gameObject.SetActive(false);
    }

    public void LoadMaster(List<DMaster> masters)
    {
        goMaster.SetActive(true);
        goMatch.SetActive(false);
        if (masters == null || masters.Count <= 0) return;
        _masterScroll.SetItemData(masters);
    }

    public void ShowMatch(DMaster dMaster)
    {
        goMaster.SetActive(false);
        goMatch.SetActive(true);
        // Reopening the same master keeps its loaded matches and win rates. Only a different
        // object triggers a reset and new requests.
        if (!ReferenceEquals(dMasterLast, dMaster))
        {
            dMasterLast = dMaster;
            try
            {
                _matchScroll.ClearItemData();
            }
            catch
            {
            }

            uiPlayerInfo.LoadUserInfo(dMaster.display_name, 0, -1, -1, dMaster.avatar, dMaster.border, dMaster.IsVip());
            // int.Parse throws if elo or elo_up is not an integer string. The -1 fills the unused
            // rating slot in each call.
            uiPlayerInfo.LoadElo(int.Parse(dMaster.elo), -1, (txtChessRank));

            uiPlayerInfo.LoadElo(-1, int.Parse(dMaster.elo_up), (txtChessUpRank));

            txtChessWinRate.text = "0%";
            txtChessUpWinRate.text = "0%";

            // Resetting page before the request makes LoadMatchs replace the list instead of
            // appending to it.
            page = 0;
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendBestMatchList(dMasterLast.userid, 10, page);

            // Both statistics are cleared so that SendGetUserStatistic starts again with type 1.
            sttCoNgua = null;
            sttCoUp = null;
            SendGetUserStatistic();
        }
    }

    public void LoadMatchs(DListGameLog dList)
    {
        // A null or empty reply leaves the list and its trailing entry unchanged.
        if (dList == null || dList.data == null || dList.data.Count <= 0) return;
        // While pages remain, a placeholder with no players is appended. With total_page 3, pages
        // 0 and 1 get one and page 2 does not.
        if (page < dList.total_page - 1)
        {
            dList.data.Add(new DListGameLogItem {payer1 = null, payer2 = null});
        }

        if (page == 0)
        {
            dMatchs = new List<DListGameLogItem>();
            _matchScroll.SetItemData(dList.data);
        }
        else
        {
            // The previous page's placeholder is removed from both dMatchs and the scroll before
            // the new page, with its own placeholder if any, is appended.
            int lastIndex = dMatchs.Count - 1;
            if (lastIndex >= 0 && dMatchs[lastIndex].IsNone())
            {
                dMatchs.RemoveAt(lastIndex);
                _matchScroll.RemoveAtItemData(lastIndex);
            }

            _matchScroll.AddRangeItemData(dList.data);
        }

        for (int i = 0; i < dList.data.Count; i++)
        {
            dMatchs.Add(dList.data[i]);
        }
    }

    public void LoadMoreMatch()
    {
        page++;
        VKLayerController.Instance.ShowLoading();
        GameWebService.SendBestMatchList(dMasterLast.userid, 10, page);
    }


    /// <summary>
    /// Replies are matched to requests by order alone. The first reply fills sttCoNgua and sends
    /// the second request, the second reply fills sttCoUp, and any later replies are ignored. A
    /// WinRate of 52.34 shows as "52.3%".
    /// </summary>
    public void LoadWinRate(DUserStatistic stt)
    {
        if (sttCoNgua == null)
        {
            sttCoNgua = stt;
            txtChessWinRate.text = sttCoNgua.WinRate().ToString("0.0") + "%";
            SendGetUserStatistic();
        }
        else if (sttCoUp == null)
        {
            sttCoUp = stt;
            txtChessUpWinRate.text = sttCoUp.WinRate().ToString("0.0") + "%";
        }
    }

    /// <summary>
    /// Requests type 1 while sttCoNgua is empty, otherwise type 2 while sttCoUp is empty, and
    /// otherwise sends nothing.
    /// </summary>
    private void SendGetUserStatistic()
    {
        if (sttCoNgua == null)
        {
            GameWebService.SendGetPlayerInfo2Request(dMasterLast.userid, 1);
        }
        else if (sttCoUp == null)
        {
            GameWebService.SendGetPlayerInfo2Request(dMasterLast.userid, 2);
        }
    }

    #endregion
}
