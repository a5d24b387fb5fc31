/*
 * One clan master's profile row as received, with a VIP check.
 */
using System;
using UnityEngine;

[Serializable]
public class DMaster
{
    public string userid;
    public string avatar;
    public string border;
    public string display_name;
    public string gold_money;
    public string elo;
    public string elo_up;   
    public string user_vip;

    public bool IsVip()
    {
        // VIP only when user_vip is exactly "1".
        return !string.IsNullOrEmpty(user_vip) && user_vip.Equals("1");
    }
}
