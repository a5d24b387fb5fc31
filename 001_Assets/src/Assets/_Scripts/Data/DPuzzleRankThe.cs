/*
 * Paged lists of finished puzzle records, plus two top lists, by time and by moves, with the
 * user's own values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DPuzzleDoneList
{
    public List<DPuzzleDoneItem> data;
    public int total_page;
}

public class DPuzzleDoneItem
{
    public string id;
    public string userid;
    public string id_data;
    public string numberMoves;
    public string time_play;
    public string datetime;
    public string display_name;
    public string avatar;   
    public string border;
    public string user_vip;

    public bool IsNone()
    {
        // A row without id_data counts as empty, whatever its other fields hold.
        return string.IsNullOrEmpty(id_data);
    }

    public bool IsVip()
    {
        // VIP only when user_vip is exactly "1".
        return !string.IsNullOrEmpty(user_vip) && user_vip.Equals("1");
    }
}

public class DPuzzleRankThe
{
    public List<DPuzzleDoneItem> top_time;
    public List<DPuzzleDoneItem> top_movers;
    public int user_time;
    public int user_movers;
}
