/*
 * Compact player profile holding the avatar, border, name, gold, elo and VIP flag. Each
 * constructor maps one source record into this shape. Number strings are read with TryParse, which
 * leaves 0 when parsing fails, and a numeric VIP flag becomes "1" or "0". None of the constructors
 * sets lastTimeUpdate, so it keeps its default. The file also declares small response types for
 * VIP text and for a captcha message with its id and image.
 */
using System;

[Serializable]
public class DUserInfoShort
{
    public string userid;
    public string avatar;
    public string border;
    public string display_name;
    public long gold_money;
    public int elo;
    public int elo_up;
    public string user_vip;
    public DateTime lastTimeUpdate;

    public DUserInfoShort()
    {
    }

    public DUserInfoShort(DRankItem rankItem)
    {
        userid = rankItem.userid;
        avatar = rankItem.avatar;
        border = rankItem.border;
        display_name = rankItem.display_name;
        user_vip = rankItem.user_vip;

        // Plain integer parsing: "12000" gives 12000, while "12,000" fails and leaves 0.
        long.TryParse(rankItem.gold_money, out gold_money);
        int.TryParse(rankItem.elo, out elo);
        int.TryParse(rankItem.elo_up, out elo_up);
    }

    public DUserInfoShort(SfsPlayerInfo playerInfo)
    {
        this.userid = playerInfo.userName;
        this.avatar = playerInfo.avatar;
        this.border = playerInfo.border;
        this.display_name = playerInfo.displayName;
        // Any userVip other than 1 becomes "0", which matches the "1" check in IsVip.
        this.user_vip = (playerInfo.userVip == 1 ? "1" : "0");
        this.gold_money = playerInfo.money;
        this.elo = playerInfo.eloCoNgua;
        this.elo_up = playerInfo.eloCoUp;
    }

    public DUserInfoShort(DTournamentUser player)
    {
        this.userid = player.userid;
        this.avatar = player.avatar;
        this.border = player.border;
        this.display_name = player.display_name;
        this.user_vip = player.user_vip;
        // Tournament records carry no gold, so it is set to 0.
        this.gold_money = 0L;
        int.TryParse(player.elo, out this.elo);
        int.TryParse(player.elo_up, out this.elo_up);
    }

    public DUserInfoShort(DClanMember member)
    {
        userid = member.userid;
        avatar = member.avatar;
        border = member.border;
        display_name = member.display_name;
        user_vip = member.user_vip;

        long.TryParse(member.gold_money, out gold_money);
        int.TryParse(member.elo, out elo);
        int.TryParse(member.elo_up, out elo_up);
    }

    public DUserInfoShort(DMaster master)
    {
        userid = master.userid;
        avatar = master.avatar;
        border = master.border;
        display_name = master.display_name;
        user_vip = master.user_vip;

        long.TryParse(master.gold_money, out gold_money);
        int.TryParse(master.elo, out elo);
        int.TryParse(master.elo_up, out elo_up);
    }

    public DUserInfoShort(DPuzzleRankItem rank)
    {
        userid = rank.userid;
        avatar = rank.avatar;
        border = rank.border;
        display_name = rank.display_name;
        user_vip = rank.user_vip;

        long.TryParse(rank.gold_money, out gold_money);
        int.TryParse(rank.elo, out elo);
        int.TryParse(rank.elo_up, out elo_up);
    }

    /// <summary>
    /// Only identity and the VIP flag are copied, so gold and elo stay 0.
    /// </summary>
    public DUserInfoShort(DPuzzleDoneItem rank)
    {
        userid = rank.userid;
        avatar = rank.avatar;
        border = rank.border;
        display_name = rank.display_name;
        user_vip = rank.user_vip;
    }

    public bool IsVip()
    {
        if (string.IsNullOrEmpty(user_vip)) return false;
        return user_vip.Equals("1");
    }
}

[Serializable]
public class DUserVip
{
    public string title;
    public string desc;
}

[Serializable]
public class DCallaniaCapcha
{
    public string Message;
    public DCallaniaCapchaData Data;
}

[Serializable]
public class DCallaniaCapchaData
{
    public string CaptchaId;
    public string Image;
}
