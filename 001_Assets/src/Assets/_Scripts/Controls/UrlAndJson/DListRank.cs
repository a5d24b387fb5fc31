/*
 * Leaderboard response: four ranked lists plus the current player's ranks, with every number held
 * as a string. A DRankItem can be built from a full user profile by turning its numbers into
 * strings. IsVip treats only "1" as VIP.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class DRankList
{
    public List<DRankItem> topchoi;
    public List<DRankItem> topthang;
    public List<DRankItem> topelo;
    public List<DRankItem> topmoney;
    public DRankMe userrank;
}

[Serializable]
public class DRankItem
{
    public string userid;
    public string vanchoi;
    public string display_name;
    public string elo;
    public string elo_up;
    public string gold_money;
    public string avatar;
    public string border;
    public string user_vip;

    public DRankItem()
    {

    }

    /// <summary>
    /// Numeric fields become decimal strings. For example, elo 1500 becomes "1500", which
    /// DUserInfoShort can parse back.
    /// </summary>
    public DRankItem(DUserInfo user)
    {
        userid = user.userid;
        display_name = user.display_name;
        avatar = user.avatar;
        border = user.border;
        user_vip = user.user_vip;

        gold_money = user.gold_money.ToString();
        elo = user.elo.ToString();
        elo_up = user.elo_up.ToString();
    }

    public bool IsVip()
    {
        if (string.IsNullOrEmpty(user_vip)) return false;
        return user_vip.Equals("1");
    }
}

[Serializable]
public class DRankMe
{
    public string rank_up;
    public string rank_ngua;
    public string rank_money;
}
