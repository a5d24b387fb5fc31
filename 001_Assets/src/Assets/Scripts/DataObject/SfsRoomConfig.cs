using Sfs2X.Entities.Data;

/// <summary>The settings of a room being created, sent as its "roomDetails" variable (read back by SfsRoomDetail).</summary>
public class SfsRoomConfig
{
    public string roomName;
    public string roomPass;
    public string description;
    public int roomBet;
    public int gameTime;
    public int turnTime;
    public int addTime;
    public int addEndGameTime;
    public bool isRankMatch;
    public bool isCoUp;
    public bool isClan;
    public int clanId;
    public int clanRoomId;

    public SFSObject GetSfsObject()
    {
        SFSObject sfo = new SFSObject();
        sfo.PutUtfString("roomName", roomName);
        sfo.PutUtfString("roomPass", roomPass ?? "");
        sfo.PutUtfString("description", description ?? "");
        sfo.PutInt("roomBet", roomBet);
        sfo.PutInt("gameTime", gameTime);
        sfo.PutInt("turnTime", turnTime);
        sfo.PutInt("addTime", addTime);
        sfo.PutInt("addEndGameTime", addEndGameTime);
        sfo.PutBool("isRankMatch", isRankMatch);
        sfo.PutBool("isCoUp", isCoUp);
        sfo.PutBool("isClan", isClan);
        sfo.PutInt("clanId", clanId);
        sfo.PutInt("clanRoomId", clanRoomId);
        return sfo;
    }
}
