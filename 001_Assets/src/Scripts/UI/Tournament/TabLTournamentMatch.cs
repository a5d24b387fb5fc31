/*
 * Builds the flat row list for a tournament's match tab and hands it to an infinite scroll; each
 * row is a round title, a match or a trailing spacer. OpenTab either requests the match list and
 * returns, or calls LoadData when LTournament already holds the list. LoadMatchDatas fills _matchs
 * and currentIndex, and LoadData passes the rows to the scroll and jumps to currentIndex. ClearUI
 * hands back every child widget lent by the match and round pools.
 */
using System.Collections.Generic;
using UnityEngine;
using VKSdk;
using VKSdk.UI;
using Scrmizu;

public class TabLTournamentMatch : MonoBehaviour
{
    [Space(20)]
    [Header("===========================================================")]
    public LTournament uiTournament;

    [Space(20)]
    public VKObjectPoolManager matchPool;
    public VKObjectPoolManager roundPool;

    [Space(20)]
    public InfiniteScrollRect _infiniteScroll;

    [Space(20)]
    public GameObject goEmpty;

    /// <summary>
    /// Rows in scroll order, rebuilt by LoadMatchDatas; each row's index equals its position in
    /// this list.
    /// </summary>
    private List<TMatchData> _matchs;
    private int currentIndex;

    #region Public Functions

    public void OpenTab()
    {
        gameObject.SetActive(true);
        ClearUI();

        // With no cached list, nothing is loaded here, and the tab stays empty until LoadData
        // runs.
        if (uiTournament._matchList == null)
        {
            VKLayerController.Instance.ShowLoading();
            GameWebService.SendTournamentMatchListRequest(uiTournament._tournament.tournament.tournament_id);
            return;
        }

        LoadData();
    }

    public void LoadData()
    {
        if (uiTournament._matchList == null)
        {
            goEmpty.SetActive(true);
            return;
        }

        LoadMatchDatas();
        _infiniteScroll.SetItemData(_matchs);
        _infiniteScroll.MovePositionAt(currentIndex);
    }

    public void ClearUI()
    {
        goEmpty.SetActive(false);
        matchPool.GiveBackAll();
        roundPool.GiveBackAll();

        try
        {
            _infiniteScroll.ClearItemData();
        }
        catch { }
    }

    public void Close()
    {
        ClearUI();
        _matchs = null;
        gameObject.SetActive(false);
    }

    #endregion

    #region Private Functions

    private void LoadMatchDatas()
    {
        _matchs = new List<TMatchData>();
       
        // Play type "1" gives one untitled block of round 1 matches. Types "2" and "4" add a title
        // row before each round whose data is not empty. Any other value leaves only the trailing
        // row and keeps the previous currentIndex.
        switch (uiTournament._matchList.play_type)
        {
            case "1":
                currentIndex = 0;
                AddMatchData(uiTournament._matchList.GetMatchsByRound("1"), 0);              
                break;

            case "2":
            case "4":

                // i is the next row index: each title takes one, and AddMatchData returns the
                // index after its last match. For example, round 1 with two matches and round 2
                // with one give title 0, matches 1 and 2, title 3, then match 4.
                int i = 0;
                List<TMatchData> listTitle = new List<TMatchData>();
                if (!string.IsNullOrEmpty(uiTournament._matchList.data_round1))
                {
                    currentIndex = 0;
                    listTitle.Add(AddRoundTitle(i));
                    i++;
                    i = AddMatchData(uiTournament._matchList.GetMatchsByRound("1"), i);
                }

                if (!string.IsNullOrEmpty(uiTournament._matchList.data_round2))
                {
                    listTitle.Add(AddRoundTitle(i));
                    i++;
                    i = AddMatchData(uiTournament._matchList.GetMatchsByRound("2"), i);
                }

                if (!string.IsNullOrEmpty(uiTournament._matchList.data_round3))
                {
                    listTitle.Add(AddRoundTitle(i));
                    i++;
                    i = AddMatchData(uiTournament._matchList.GetMatchsByRound("3"), i);
                }

                if (!string.IsNullOrEmpty(uiTournament._matchList.data_round4))
                {
                    listTitle.Add(AddRoundTitle(i));
                    i++;
                    i = AddMatchData(uiTournament._matchList.GetMatchsByRound("4"), i);
                }

                if (!string.IsNullOrEmpty(uiTournament._matchList.data_round5))
                {
                    listTitle.Add(AddRoundTitle(i));
                    i++;
                    i = AddMatchData(uiTournament._matchList.GetMatchsByRound("5"), i);
                }

                if (!string.IsNullOrEmpty(uiTournament._matchList.data_round6))
                {
                    listTitle.Add(AddRoundTitle(i));
                    i++;
                    i = AddMatchData(uiTournament._matchList.GetMatchsByRound("6"), i);
                }

                List<string> targetTitles = new List<string>()
                {
                    VKLanguage.GetI2LanguageTranslation("TOURNAMENT_GROUP_STAGE"),
                    VKLanguage.GetI2LanguageTranslation("TOURNAMENT_ROUND_32"),
                    VKLanguage.GetI2LanguageTranslation("TOURNAMENT_ROUND_16"),
                    VKLanguage.GetI2LanguageTranslation("TOURNAMENT_QUARTER_FINAL"),
                    VKLanguage.GetI2LanguageTranslation("TOURNAMENT_SEMI_FINAL"),
                    VKLanguage.GetI2LanguageTranslation("TOURNAMENT_FINAL"),

                };

                // Titles are named from the last round backwards, starting at the final. With play
                // type "2" and three rounds, this gives final, then semi-final, then group stage
                // for the first round, because t == 0 forces that title and stops. Play type "4"
                // skips that rule, so the same rounds read final, semi-final, quarter-final.
                int targetTitleIndex = 5;

                for (int t = listTitle.Count - 1; t >= 0; t--)
                {
                    if (uiTournament._matchList.play_type != "4")
                    {
                        if (t == 0 || targetTitleIndex <= 0)
                        {
                            listTitle[t].strTitle = targetTitles[0];
                            break;
                        }
                    }

                    listTitle[t].strTitle = targetTitles[targetTitleIndex];
                    targetTitleIndex--;
                }


                // Move position on Infinite Scroll
                int status = uiTournament._tournamentItem.tournament_status;
                // The status is capped at the tournament's highest round. A raw status of 0 or
                // below scrolls to the top, and 99 or more scrolls to the last title. Otherwise,
                // status 2 with the rows above scrolls to title index 3.
                if (status > uiTournament._tournament.tournament.MaxRound())
                    status = uiTournament._tournament.tournament.MaxRound();

                if (uiTournament._tournamentItem.tournament_status <= 0)
                    currentIndex = 0;
                else
                if (uiTournament._tournamentItem.tournament_status >= 99)//Final
                    currentIndex = listTitle[listTitle.Count - 1].index;
                else
                    currentIndex = listTitle[status - 1].index;
                
                break;
        }
        // A trailing 190-high row with no title and no match is always added last; UITabMatchItem
        // shows it with no child widget.
        _matchs.Add(new TMatchData() { index = _matchs.Count, size = 190 });
    }

    private TMatchData AddRoundTitle(int index)
    {
        TMatchData t = new TMatchData()
        {
            index = index,
            size = 80,
            strTitle = null,
            match = null
        };

        _matchs.Add(t);

        return t;
    }

    /// <summary>
    /// Appends one 120-high row per match with consecutive indices from index, and returns the
    /// index after the last row; an empty list returns index unchanged.
    /// </summary>
    private int AddMatchData(List<DTournamentMatch> matchs, int index)
    {
        for (int i = 0; i < matchs.Count; i++)
        {
            _matchs.Add(new TMatchData()
            {
                index = index,
                size = 120,
                strTitle = null,
                match = matchs[i]
            });
            index++;
        }

        return index;
    }

    #endregion
}

/// <summary>
/// One scroll row: a set strTitle makes it a title row, otherwise a set match makes it a match row;
/// size is the row height and index its position.
/// </summary>
[System.Serializable]
public class TMatchData
{
    public string strTitle;
    public DTournamentMatch match;
    public int size;
    public int index;
}
