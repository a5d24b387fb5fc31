/*
 * Holds the puzzle leaderboard rows and the user's own standing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DPuzzleRank
{
    public List<DPuzzleRankItem> list_rank;
    public DPuzzleRankMe user_rank;
}

public class DPuzzleRankItem
{
    public string userid;
    public string the;
    public string totat_time;
    public string display_name;
    public string avatar;
    public string border;
    public string elo;    
    public string elo_up;
    public string gold_money;
    public string user_vip;
    public int index;

    public bool IsVip()
    {
        // VIP only when user_vip is exactly "1"; null or any other text is false.
        return !string.IsNullOrEmpty(user_vip) && user_vip.Equals("1");
    }
}

public class DPuzzleRankMe
{
    public int sothe;
    public int total_time;
    public int stt;
}
