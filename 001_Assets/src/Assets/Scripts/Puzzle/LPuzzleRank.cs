/*
 * Shows a puzzle leaderboard with two tabs switched through statisticSlide: index 0 lists
 * top_movers by move count, and any other index lists top_time by play time. Init stores the
 * DPuzzleRankThe and calls LoadData, which fills the fixed slots of txtPlayers, txtPlayerNums and
 * goIndexs. When the current user is not among those slots, LoadData also fills a separate row
 * with the user's own result. Tapping a slot opens that player's detail layer from the same list
 * the current tab shows.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VKSdk;
using VKSdk.UI;

public class LPuzzleRank : VKLayer
{
    [Space(20)]
    [Header("===========================================================")]
    [Space(20)] public VKButtonSlide statisticSlide;

    [Space(20)] public Text txtMe;
    public Text txtMeNum;

    [Space(20)] public Text[] txtPlayers;
    public Text[] txtPlayerNums;
    /// <summary>
    /// The three arrays are indexed together by slot, so each must have at least as many entries as
    /// txtPlayers.
    /// </summary>
    public GameObject[] goIndexs;

    private DPuzzleRankThe dRank;

    public override void StartLayer()
    {
        base.StartLayer();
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
    }

    #region BUTTON LISTENER
    public void BtPlayerClickListener(int index)
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        List<DPuzzleDoneItem> players = (statisticSlide.currentIndex == 0) ? dRank.top_movers : dRank.top_time;
        // Slots beyond the list length are ignored, so tapping an empty row does nothing.
        if (players != null && players.Count > index)
        {
            // open user info
            LUserDetail lUserDetail = (LUserDetail)VKLayerController.Instance.ShowLayer("LUserDetail");
            lUserDetail.Init(new DUserInfoShort(players[index]), LUserDetail.UserDetailType.Normal, false);
        }
    }

    public void BtBackClickListener()
    {
        VKAudioController.Instance.PlaySound("buttonclick_1");

        Close();
    }

    public void OnTabChange()
    {
        VKAudioController.Instance.PlaySound("tabclick_1");

        LoadData();
    }
    #endregion

    #region DATA ACTION
    public void Init(DPuzzleRankThe dRank)
    {
        this.dRank = dRank;
        
        statisticSlide.Init(0);
        LoadData();
    }

    public void LoadData()
    {
        // Must stay in step with BtPlayerClickListener, which picks the list the same way.
        bool time = (statisticSlide.currentIndex != 0);
        List<DPuzzleDoneItem> players = (time) ? dRank.top_time : dRank.top_movers;

        bool userinside = false;
        for (int i = 0; i < txtPlayers.Length; i++)
        {
            if (players != null && i < players.Count)
            {
                // text.
                bool isMe = DatabaseManager._user.userid.Equals(players[i].userid);
                if (isMe) userinside = true;
                txtPlayers[i].text = players[i].display_name;
                // cBgRanks entry 3 colours the current user's name and entry 2 colours everyone
                // else.
                txtPlayers[i].color = AssetStaticManager.Instance.cBgRanks[(isMe) ? 3 : 2];
                goIndexs[i].SetActive(true);

                // Number.
                try
                {
                    // time_play is a string; if it does not parse, the exception is swallowed and
                    // the slot keeps its previous number text.
                    txtPlayerNums[i].text = (time) ? VKCommon.ConvertIntegerToTimeString(int.Parse(players[i].time_play)) : players[i].numberMoves.ToString();
                }
                catch { }
            }
            else
            {
                // Unused slots are blanked and their index marker hidden, which also covers a null
                // list.
                txtPlayers[i].text = "";
                txtPlayerNums[i].text = "";
                goIndexs[i].SetActive(false);
            }
        }

        // If player not in list.
        if (!userinside && dRank.user_time > 0 && dRank.user_movers > 0)
        {
            // Shown only when the user is absent from the visible list and both user_time and
            // user_movers are positive; for example, a user_time of 0 blanks this row on both
            // tabs.
            txtMe.text = DatabaseManager._user.display_name;
            txtMeNum.text = (time) ? VKCommon.ConvertIntegerToTimeString(dRank.user_time) : dRank.user_movers.ToString();
        }
        // Not found.
        else
        {
            txtMe.text = "";
            txtMeNum.text = "";
        }
    }
    #endregion
}
