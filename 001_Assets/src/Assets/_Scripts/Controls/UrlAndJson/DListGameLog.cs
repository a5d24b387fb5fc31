/*
 * Data types for game servers, match history, the replay of one game and the inbox. DGameInfo
 * describes a game server and its bet levels, and DListGameLog holds one page of match results.
 * DGameLog records a whole game as a list of actions, each carrying start, end or move detail. Its
 * player and piece records can be built from the live game objects. DListMail pages inbox
 * messages, and DMailItem derives a preview line, a money amount, a type and read state from its
 * string fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using VKSdk;

[Serializable]
public class DGameInfo
{
    public string tt;
    public string game_id;
    public string id;
    public string name;
    public string host;
    public string port;
    public string ws_port;
    public string ws_host;
    public List<string> bets_level;
    /// <summary>
    /// Lazily built caches of the bet levels. They are never rebuilt, so later changes to
    /// bets_level are not seen.
    /// </summary>
    private List<int> strNumberBets;
    private List<string> strBets;

    /// <summary>
    /// Each level is parsed as an int and formatted with "," as the separator. A non-numeric level
    /// throws.
    /// </summary>
    public List<string> GetBets()
    {
        if (strBets == null)
        {
            strBets = new List<string>();
            for (int i = 0; i < bets_level.Count; i++)
                strBets.Add(VKCommon.ConvertStringMoney(int.Parse(bets_level[i]), ","));
        }

        return strBets;
    }

    /// <summary>
    /// Same per-level int parse as GetBets, kept unformatted.
    /// </summary>
    public List<int> GetNumberBets()
    {
        if (strNumberBets == null)
        {
            strNumberBets = new List<int>();
            for (int i = 0; i < bets_level.Count; i++)
                strNumberBets.Add(int.Parse(bets_level[i]));
        }

        return strNumberBets;
    }
}

[Serializable]
public class DListGameLog
{
    public List<DListGameLogItem> data;
    public int total_page;
}

[Serializable]
public class DListGameLogItem
{
    public string id;
    public string vanid;
    public string datetime;
    public string add_elo;
    public string stop_elo;
    public string roombet;
    public string startmoney;
    public string addmoney;
    public string stopmoney;
    public string play_type;
    public string win;
    public string lose;
    public string draw;
    public DGameLogPlayer payer1;
    public DGameLogPlayer payer2;

    /// <summary>
    /// The three result flags compare against "1" and need their field non-null.
    /// </summary>
    public bool IsWin()
    {
        return win.Equals("1");
    }

    public bool IsLose()
    {
        return lose.Equals("1");
    }

    public bool IsDraw()
    {
        return draw.Equals("1");
    }

    /// <summary>
    /// True when the entry came with neither player record.
    /// </summary>
    public bool IsNone()
    {
        return payer1 == null && payer2 == null;
    }
}

[Serializable]
public class DGameLogInfo
{
    public string id;
    public string vanid;
    public string gameid;
    public string starttime;
    public string endtime;
    public string data;
}

[Serializable]
public class DGameLog
{
    public string startTime;
    public string endTime;

    public int gameid;
    public string vanid;
    public int bet;

    public string currentTurn;
    public string board;

    public int turnTime;
    public int gameTime;
    public int addTime;
    public int addEndGameTime;

    public bool isRankMatch;
    public bool isCoUp;

    public string fen;
    public List<DGameLogItem> actions;
}

[Serializable]
public class DGameLogItem
{
    public long time;
    public string guserid;
    public string action;
    public string fen;
    public DGameLogStart actionStart;
    public DGameLogEnd actionEnd;
    public DGameLogMove actionObj;
}

[Serializable]
public class DGameLogStart
{
    public List<DGameLogPlayer> startPlayer;
}

[Serializable]
public class DGameLogEnd
{
    public List<DGameLogPlayer> endPlayer;
    public DGameLogGameDetail gameDetail;
    public string winType;
    public string winner;

    public DGameLogEnd()
    {
    }

    /// <summary>
    /// Copies the result and turns every user in the game-over message into a player record.
    /// gameDetail stays null.
    /// </summary>
    public DGameLogEnd(SfsGameOver gameOver)
    {
        winType = gameOver.winType;
        winner = gameOver.winner;
        endPlayer = new List<DGameLogPlayer>();
        for (int i = 0; i < gameOver.userList.Count; i++)
        {
            endPlayer.Add(new DGameLogPlayer(gameOver.userList[i]));
        }
    }
}

[Serializable]
public class DGameLogMove
{
    public DGameLogChess moveP;
    public DGameLogChess targetP;
    public int toC;
    public int toR;
    public bool isCheck;
    public bool isUp;
}

[Serializable]
public class DGameLogPlayer
{
    public string userid;
    public string displayName;
    public string avatar;
    public string border;
    public long money;
    public long startMoney;
    public long endtMoney;
    public long moneyAdd;
    public int elo;
    public int eloAdd;
    public string ip;
    public bool isRedSide;
    public string user_vip;
    public int first_turn;
    public int win;
    public int lose;
    public int draw;

    public DGameLogPlayer()
    {
    }

    /// <summary>
    /// Copies identity, money and elo, with elo values cast to int. Avatar, border, VIP flag, side
    /// and the win, lose and draw counts keep their defaults.
    /// </summary>
    public DGameLogPlayer(SfsPlayerAdd sfsPlayer)
    {
        userid = sfsPlayer.userName;
        displayName = sfsPlayer.displayName;
        money = sfsPlayer.money;

        moneyAdd = sfsPlayer.moneyAdd;

        elo = (int)sfsPlayer.elo;
        eloAdd = (int)sfsPlayer.eloAdd;
    }

    public bool IsVip()
    {
        if (string.IsNullOrEmpty(user_vip)) return false;
        return user_vip.Equals("1");
    }
}

[Serializable]
public class DGameLogChess
{
    public int col;
    public int row;
    public bool isRed;
    public string rank;
    public bool isUp;

    public DGameLogChess()
    {
    }

    /// <summary>
    /// Copies position, side, rank and the isUp flag field by field.
    /// </summary>
    public DGameLogChess(SfsPiece piece)
    {
        this.col = piece.col;
        this.row = piece.row;

        this.isRed = piece.isRed;
        this.rank = piece.rank;

        isUp = piece.isUp;
    }
}

[Serializable]
public class DGameLogGameDetail
{
    public List<DGameLogChess> pieces;
    public List<DGameLogChess> redCapture;
    public List<DGameLogChess> blackCapture;
}

[Serializable]
public class DListMail
{
    public List<DMailItem> data;
    public int total_page;
}

[Serializable]
public class DMailItem
{
    public string id;
    public string userid;
    public string messenger_type;
    public string content;
    public string status;
    public string time;
    public string name;
    public string readed;
    public string reward;
    private int size;

    /// <summary>
    /// Literal backslash-n sequences in content become real line breaks, and content is overwritten
    /// with the result. Type "5" previews the second line and other types the first. Split always
    /// returns at least one element, so name is returned only for type "5" with a single line.
    /// Example: "Title\nBody" with type "5" gives "Body".
    /// </summary>
    public string GetSortContent()
    {
        content = content.Replace("\\n", "\n");
        string[] lines = content.Split('\n');
        string messType = messenger_type;

        switch (messType)
        {
            case "5":
                if (lines.Length > 1) return lines[1].Trim();
                break;
            default:
                if (lines.Length > 0) return lines[0].Trim();
                break;
        }

        return name;
    }

    /// <summary>
    /// Takes the last space-separated word as the amount. A word longer than 14 characters, or a
    /// conversion that throws, gives 0. Example: "You got 5,000" passes "5,000" to the converter.
    /// </summary>
    public int GetMoneyInContent()
    {
        string[] sp = content.Split(' ');

        try
        {
            string money = sp[sp.Length - 1];
            if (money.Length > 14) return 0;
            return VKCommon.ConvertStringMoneyToNumber(money);
        }
        catch
        {

        }

        return 0;
    }

    public InboxType GetInboxType()
    {
        try
        {
            int typeInBox = 1;
            int.TryParse(messenger_type, out typeInBox);
            return (InboxType) typeInBox;
        }
        catch
        {
            return InboxType.NOTIFY;
        }
    }

    /// <summary>
    /// Exact string match against the listed type codes. An empty type matches none.
    /// </summary>
    public bool CheckInboxType(List<string> inboxTypes)
    {
        if (string.IsNullOrEmpty(messenger_type)) return false;

        return inboxTypes.Contains(messenger_type);
    }

    public bool IsRead()
    {
        if (string.IsNullOrEmpty(readed)) return false;
        return readed.Equals("1");
    }

    public bool HasReward()
    {
        return !string.IsNullOrEmpty(reward);
    }

    public void SetRead()
    {
        readed = "1";
    }

    /// <summary>
    /// Recording a size also marks the mail as read.
    /// </summary>
    public void SetSize(int size)
    {
        this.size = size;
        readed = "1";
    }

    public int GetSize()
    {
        return size;
    }
}
