/*
 * Holds one player in a lobby or match: user id, SfsPlayerInfo profile, seat position, clock
 * values and side flags. Each constructor fills the profile from a different source. A
 * SmartFoxServer User is read through its variables. A friend entry or a game-log entry has its
 * fields copied into a new SfsPlayerInfo.
 */
using Sfs2X.Entities;
using Sfs2X.Entities.Data;
using Sfs2X.Entities.Variables;

public class GamePlayer
{
    public User user;
    public string uid;
    public SfsPlayerInfo info;
    public string position;
    public float gameTime;
    public float turnTime;
    public bool isMaster;
    public bool isRed;

    //cờ úp
    public bool isCoUp;

    public GamePlayer() { }

    public GamePlayer(string id) {
        uid = id;
    }

    public GamePlayer(string id, User user) {
        uid = id;
        LoadInfo(user);
    }

    public GamePlayer(SfsPlayerInfo userInfo)
    {
        // The uid is taken from the profile's userName.
        uid = userInfo.userName;
        info = userInfo;
    }

    public GamePlayer(DFriendItem friend)
    {
        uid = friend.friend_id;

        info = new SfsPlayerInfo();
        info.userName = friend.friend_id;
        info.displayName = friend.f_displayname;
        info.eloCoNgua = friend.f_elo;
        info.eloCoUp = friend.f_elo_up;
        info.avatar = friend.f_avatar;
        info.border = friend.f_border;
        info.money = friend.f_gold_money;
    }

    public GamePlayer(DGameLogPlayer playerLog)
    {
        uid = playerLog.userid;
        isMaster = false;
        isRed = playerLog.isRedSide;
        position = "";

        info = new SfsPlayerInfo();
        info.userName = playerLog.userid;
        info.displayName = playerLog.displayName;
        info.eloCoNgua = playerLog.elo;
        // A game-log entry carries one elo, so both eloCoNgua and eloCoUp receive it.
        info.eloCoUp = playerLog.elo;
        info.avatar = playerLog.avatar;
        info.border = playerLog.border;
        info.money = playerLog.money;
    }

    public void LoadInfo(User user) {
        this.user = user;
        // Expects the user to carry a userInfo variable holding an SFSObject.
        UserVariable uVarInfo = user.GetVariable("userInfo");
        info = new SfsPlayerInfo((SFSObject)uVarInfo.GetSFSObjectValue());

        // Without a position variable, position keeps its earlier value.
        if (user.ContainsVariable("position"))
        {
            position = user.GetVariable("position").GetStringValue();
        } 
    }

    public void UpdatePlayerInfo(SfsPlayerInfo info)
    {
        this.info = info;
    }

    /// <summary>
    /// The turn time comes first in the arguments, then the game time.
    /// </summary>
    public void UpdateTime(float tTime, float gTime) {
        turnTime = tTime;
        gameTime = gTime;
    }
}
