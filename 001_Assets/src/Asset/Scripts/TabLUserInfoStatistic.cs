/*
 * Statistics tab with a three-position slide. Positions 0 and 1 show game, win, draw and loss
 * totals for two game modes, and position 2 shows the rank tiers from the game config in an
 * infinite scroll. LoadData displays a result and caches it per position, so switching back reuses
 * it; otherwise SendGetData shows loading and sends a request. Init attaches the scroll callbacks
 * and Close detaches them. Calling Init again without Close would add the handlers a second time.
 */
using UnityEngine;
using VKSdk;
using VKSdk.UI;

public class TabLUserInfoStatistic : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public VKButtonSlide statisticSlide;

    [Space(20)]
    public GameObject goStatistic;
    public GameObject goRank;

    [Space(20)]
    [Header("STATISTIC")]
    public TMPro.TMP_Text txtTotal;
    public TMPro.TMP_Text txtTotalWin;
    public TMPro.TMP_Text txtTotalDraw;
    public TMPro.TMP_Text txtTotalLose;
    public TMPro.TMP_Text txtWinRate;
    public GameObject goBtStory;

    [Space(20)]
    [Header("RANK")]
    public VKInfiniteScroll rankScroll;

    private DUserStatistic sttCoNgua;
    private DUserStatistic sttCoUp;

    /// <summary>
    /// Story text kept after the first load, so later clicks skip the request.
    /// </summary>
    private string storyCache;

    public void BtStoryClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");
        if (string.IsNullOrEmpty(storyCache))
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendUserStoryRequest(DatabaseManager._user.userid);
        }
        else
        {
            LoadStory(storyCache);
        }
    }

    public void OnTabChange()
    {
        VKAudioController.Instance.PlaySound("tabclick_1");
        switch (statisticSlide.currentIndex)
        {
            case 0:
            case 1:
                SendGetData();
                break;

            case 2:
                LoadRank();
                break;
        }
    }

    public void Init()
    {
        ClearUI();
        rankScroll.OnFill += OnFillItem;
        rankScroll.OnHeight += OnHeightItem;
        this.gameObject.SetActive(true);
        statisticSlide.Init(0);
        SendGetData();
    }

    public void SendGetData()
    {
        goStatistic.SetActive(true);
        goRank.SetActive(false);
        // The story button is shown only to VIP users.
        goBtStory.SetActive(DatabaseManager._user.IsVip());

        if (statisticSlide.currentIndex == 0 && sttCoNgua != null)
        {
            LoadData(sttCoNgua);
            return;
        }

        if (statisticSlide.currentIndex == 1 && sttCoUp != null)
        {
            LoadData(sttCoUp);
            return;
        }

        VKLayerController.Instance.ShowLoading();
        // Slide index 0 requests mode 1 and index 1 requests mode 2.
        GameWebService.SendGetPlayerInfoRequest(DatabaseManager._user.userid, statisticSlide.currentIndex == 0 ? 1 : 2);
    }

    public void LoadData(DUserStatistic sttData)
    {
        // The data is cached under whichever slide index is selected when LoadData runs.
        if (statisticSlide.currentIndex == 0)
        {
            sttCoNgua = sttData;
        }
        else if (statisticSlide.currentIndex == 1)
        {
            sttCoUp = sttData;
        }

        var winRate = sttData.WinRate();
        txtTotal.text = sttData.vanchoi;
        txtTotalWin.text = sttData.vanthang;
        txtTotalDraw.text = sttData.vanhoa;
        txtTotalLose.text = sttData.Lose();
        // The win rate is shown with one decimal; for example, 53.333 shows as "53.3%".
        txtWinRate.text = winRate.ToString("0.0") + "%";
    }

    public void LoadStory(string strStory)
    {
        storyCache = strStory;
        LTournamentRule.ShowRule(storyCache, "STORY");
    }

    public void ClearUI()
    {
        goStatistic.SetActive(false);
        goRank.SetActive(false);
    }

    /// <summary>
    /// Dropping both caches makes the next SendGetData fetch from the server again.
    /// </summary>
    public void ClearData()
    {
        sttCoNgua = null;
        sttCoUp = null;
    }

    public void Close()
    {
        ClearUI();
        rankScroll.OnFill -= OnFillItem;
        rankScroll.OnHeight -= OnHeightItem;

        this.gameObject.SetActive(false);
    }

    #region RANK UI

    private void LoadRank()
    {
        goStatistic.SetActive(false);
        goRank.SetActive(true);
        rankScroll.RecycleAll();
        // The row count is the number of elo tiers in the game config, and each row is filled from
        // the tier at the same index.
        rankScroll.InitData(DatabaseManager._gameConfig.elos.Count);
    }

    private void OnFillItem(int index, GameObject item)
    {
        item.GetComponent<UITabStatisticRankItem>().LoadData(DatabaseManager._gameConfig.elos[index]);
    }

    private int OnHeightItem(int index)
    {
        return 100;
    }

    #endregion
}
