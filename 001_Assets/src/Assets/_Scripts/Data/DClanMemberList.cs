/*
 * One page of clan members plus the page count, with checks for placeholder rows and VIP status.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

[Serializable]
public class DClanMemberList
{
    public List<DClanMember> data;
    public int total_page;
}

[Serializable]
public class DClanMember
{
    public string clan_id;
    public string userid;
    public string display_name;
    public string elo;
    public string elo_up;
    public string avatar;
    public string border;
    public string gold_money;
    public string user_vip;

    /// <summary>
    /// Kept out of serialization, so these two are set locally after loading.
    /// </summary>
    [NonSerialized]
    public bool isClanMaster = false;
    [NonSerialized]
    public string idClanMaster;

    public bool IsNone()
    {
        // True only for an empty display_name together with elo exactly "-100".
        return string.IsNullOrEmpty(display_name) && elo.Equals("-100");
    }

    public bool IsVip()
    {
        return !string.IsNullOrEmpty(user_vip) && user_vip.Equals("1");
    }
}
