/*
 * Friend list entries as the server returns them, with the online and VIP flags kept as strings.
 * Both helpers treat only "1" as true, and a null or empty flag as false.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DFriendList
{
    public List<DFriendItem> data;
}

[Serializable]
public class DFriendItem
{
    public string id;
    public string userid;
    public string friend_id;
    public string status;
    public string is_online;
    public string msg;
    public string date_time;

    public string username;
    public string f_displayname;
    public string u_displayname;
    public string f_user_vip;
    /// <summary>
    /// Numeric stats arrive as numbers here, unlike the string flags above.
    /// </summary>
    public int f_elo;
    public int f_elo_up;
    public long f_gold_money;
    public string f_avatar;
    public string f_border;

    public bool IsOnline()
    {
        if (string.IsNullOrEmpty(is_online)) return false;
        return is_online.Equals("1");
    }

    public bool IsVip()
    {
        if (string.IsNullOrEmpty(f_user_vip)) return false;
        return f_user_vip.Equals("1");
    }
}
