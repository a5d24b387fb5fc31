/*
 * Holds tournament records as plain public fields and turns them into display text and round
 * numbers. DTournamentItem and DTournamentDetail format time ranges and status from string and
 * integer fields. DTournamentData pairs a tournament's detail with its player list.
 * DTournamentMatchList parses per-round match JSON strings into DTournamentMatch lists on demand
 * and caches the results. Most numbers arrive as strings and are parsed where needed, and flags
 * such as isCoUp are compared against "1".
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using System.Linq;
using VKSdk;

public class DTournamentItem
{
    public string tournament_id;
    public string name;
    public string start_time;
    public string end_time;
    public string isCoUp;
    public string img;
    public bool received;
    public int tournament_status;

    /// <summary>
    /// Parses both times in the fixed format. Unlike DEventItem.GetTime there is no try/catch, so a
    /// missing or malformed time throws to the caller.
    /// </summary>
    public string GetTime()
    {
        DateTime startTime = DateTime.ParseExact(start_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        DateTime endTime = DateTime.ParseExact(end_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        return startTime.ToString("dd/MM HH:mm") + " - " + endTime.ToString("dd/MM HH:mm");
    }

    public bool IsCoUp()
    {
        return isCoUp.Equals("1");
    }

    /// <summary>
    /// True only when received is false and tournament_status is at or below 0, the same range that
    /// GetStatus shows as SIGNUP.
    /// </summary>
    public bool AllowRegister()
    {
        return !received && tournament_status <= 0;
    }

    /// <summary>
    /// Status at or below 0 shows the green SIGNUP text, and 99 or more shows the red FULL_TIME
    /// text. Anything in between shows the ROUND text with the number, so 3 gives the translated
    /// ROUND followed by " 3".
    /// </summary>
    public string GetStatus()
    {
        string result = "";
        if (tournament_status <= 0)
        {
            result = VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("SIGNUP"), VKCommon.HEX_GREEN_LIGHT);
        }
        else if (tournament_status >= 99)
        {
            result = VKCommon.FillColorString(VKLanguage.GetI2LanguageTranslation("FULL_TIME"), VKCommon.HEX_RED_LIGHT);
        }
        else
        {
            result = VKLanguage.GetI2LanguageTranslation("ROUND") + " " + tournament_status;
        }

        return result;
    }

    /// <summary>
    /// Clamps status into the range 1 to maxRound: at or below 0 gives 1, and 99 or more, or
    /// anything beyond maxRound, gives maxRound. Example: with maxRound 5, status 7 gives 5 and
    /// status 3 gives 3.
    /// </summary>
    public int GetCurrentRound(int maxRound)
    {
        if (tournament_status <= 0)
            return 1;

        if (tournament_status >= 99 || tournament_status > maxRound)
            return maxRound;

        return tournament_status;
    }
}

public class DTournamentData
{
    public DTournamentDetail tournament;
    public List<DTournamentUser> users;

    public int PlayerCount()
    {
        if (users != null)
            return users.Count;
        return 0;
    }

    /// <summary>
    /// Any failure, such as tournament being null or max_play not being an integer, returns false
    /// rather than an exception.
    /// </summary>
    public bool MaxUsers()
    {
        try
        {
            return PlayerCount() >= int.Parse(tournament.max_play);
        }
        catch
        {

        }
        return false;
    }

    public void AddUser(DUserInfo userInfo)
    {
        if (users == null)
            users = new List<DTournamentUser>();

        // Fills the tournament-side fields with "0" and copies the profile fields from userInfo.
        // tournament must be set, because its id is read here.
        users.Add(
            new DTournamentUser()
            {
                id = "0",
                userid = userInfo.userid,
                tournament_id = tournament.tournament_id,
                status = "0",
                top = "0",
                note = "0",
                round = "0",
                group = "0",
                number = "0",
                point = "0",
                created = "0",
                display_name = userInfo.display_name,
                elo = userInfo.elo.ToString(),
                elo_up = userInfo.elo_up.ToString(),
                avatar = userInfo.avatar,
                border = userInfo.border
            });
    }

    public DTournamentUser GetUserById(string uid)
    {
        if (users == null)
            return null;
        // Returns the first user whose userid matches exactly, or null when there is none or users
        // is unset.
        return users.FirstOrDefault(a => a.userid.Equals(uid));
    }
}

public class DTournamentDetail
{
    public string tournament_id;
    public string name;
    public string min_play;
    public string max_play;
    public string start_time;
    public string end_time;
    public string money_register;
    public string round;
    public string total_round;
    public string play_type;
    public string money_giai;
    public string top1;
    public string top2;
    public string top3;
    public string top4;
    public string thele;
    public string status;
    public string isCoUp;
    public string isRankMatch;
    public string gameTime;
    public string turnTime;
    public string add_time;
    public string addEndGameTime;
    public string roomBet;
    public string cham;
    public string lock_round;

    public string img;

    public bool IsCoUp()
    {
        return isCoUp.Equals("1");
    }

    public bool IsRankMatch()
    {
        return isRankMatch.Equals("1");
    }
    /// <summary>
    /// Falls back to 1 when total_round is missing or not an integer.
    /// </summary>
    public int MaxRound()
    {
        try
        {
            return int.Parse(total_round);
        }
        catch
        {
            return 1;
        }
    }

    public string GetTime()
    {
        DateTime startTime = DateTime.ParseExact(start_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        DateTime endTime = DateTime.ParseExact(end_time, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        return startTime.ToString("dd/MM HH:mm") + " - " + endTime.ToString("dd/MM HH:mm");
    }

    /// <summary>
    /// An empty or missing fee returns a fixed label instead of a formatted amount.
    /// </summary>
    public string GetFee()
    {
        if (String.IsNullOrEmpty(money_register))
            return "Miễn phí";
        return VKCommon.ConvertStringMoney(money_register);
    }
}

public class DTournamentUser
{
    public string id;
    public string userid;
    public string tournament_id;
    public string status;
    public string top;
    public string note;
    public string round;
    public string group;
    public string number;
    public string point;
    public string created;

    public string display_name;
    public string user_vip;
    public string elo;       // elo bị thay đổi sau mỗi trận, được lưu ở mảng users
    public string elo_up;
    public string avatar;
    public string border;

    public bool IsVip()
    {
        return (!String.IsNullOrEmpty(user_vip) && user_vip.Equals("1"));
    }

}

public class DTournamentUserSub
{
    public string userid;
    public string displayName;
    public int elo;
    public int elo_up;
    public string avatar;
    public string border;
    public string user_vip;

    public bool IsVip()
    {
        return (!String.IsNullOrEmpty(user_vip) && user_vip.Equals("1"));
    }
}

public class DTournamentMatchList
{
    public string id;
    public string tournament_id;
    public string play_type;
    public string data_round1;
    public string data_round2;
    public string data_round3;
    public string data_round4;
    public string data_round5;
    public string data_round6;

    /// <summary>
    /// Parsed match lists keyed by the round string, created on first use.
    /// </summary>
    private Dictionary<string, List<DTournamentMatch>> dictMatchs;

    public List<DTournamentMatch> GetMatchsByRound(string round)
    {
        if (dictMatchs == null)
            dictMatchs = new Dictionary<string, List<DTournamentMatch>>();

        // Only "1" to "6" select a data field, and any other key leaves data empty.
        if (!dictMatchs.ContainsKey(round))
        {
            string data = "";
            switch (round)
            {
                case "1":
                    data = data_round1;
                    break;
                case "2":
                    data = data_round2;
                    break;
                case "3":
                    data = data_round3;
                    break;
                case "4":
                    data = data_round4;
                    break;
                case "5":
                    data = data_round5;
                    break;
                case "6":
                    data = data_round6;
                    break;
            }

            // An empty round returns a fresh empty list and is not cached.
            if (String.IsNullOrEmpty(data))
                return new List<DTournamentMatch>();

            // A lone JSON object, or several comma-joined objects, is wrapped in brackets so
            // LitJson reads it as a list. A value already in brackets passes through unchanged.
            if (data.StartsWith("{"))
                data = "[" + data;
            if (data.EndsWith("}"))
                data += "]";
            dictMatchs.Add(round, JsonMapper.ToObject< List<DTournamentMatch>>(data));
        }

        return dictMatchs[round];
    }
}

[System.Serializable]
public class DTournamentMatch
{
    public DTournamentUserSub player1;
    public DTournamentUserSub player2;
    public int round;
    public string group;
    public string id;
    public int tournament_id;
    public int room_manager_id;
    public string time_play;
    public string score;
    public string parent;

    private List<double> scores;
    /// <summary>
    /// Parses a score such as "2 - 1" into [2, 1] once and caches it. An empty score leaves the
    /// list empty. A score that fails to parse leaves whatever was parsed before the failure,
    /// possibly one value, and that result is cached too.
    /// </summary>
    public List<double> GetScores()
    {
        if (scores == null)
        {
            scores = new List<double>();
            try
            {
                if (!String.IsNullOrEmpty(score))
                {
                    string[] strs = score.Split('-');
                    scores.Add(double.Parse(strs[0].Trim()));
                    scores.Add(double.Parse(strs[1].Trim()));
                }
            }
            catch
            {
            }
        }

        return scores;
    }
}

public class DTournamentGroup
{
    public string group;
    public DTournamentPlayerPoint user;
}

public class DTournamentPlayerPoint
{
    public string userid;
    public string display_name;
    public string tran;
    public string thang;
    public string hoa;
    public string thua;
    public double diem;
}

[System.Serializable]
public class DTournamentLogItem
{
    public string id;
    public string vanid;
    public string datetime;
    public int play_type;
    public int first_turn;
    public DGameLogPlayer payer1;
    public DGameLogPlayer payer2;
}
