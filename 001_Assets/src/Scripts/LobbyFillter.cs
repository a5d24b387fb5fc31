/// <summary>
/// Holds the filter for the room tab: match kind flags, gold and rating ranges, the room name and
/// bet values. LLobby.JoinGoldRoom fills the ranges from the game config.
/// </summary>
[System.Serializable]
public class LobbyFillter
{
    public bool isHotMatch;
    public bool isOnlyViewer;
    public bool isCoUp;
    public int goldMin, goldMax;
    public int eloMin, eloMax;
    public bool isPlayNow;
    public bool isCoNhanh;
    public string roomName;

    public int bet;
    public int betMin;
    public int betPlayNow;
}
