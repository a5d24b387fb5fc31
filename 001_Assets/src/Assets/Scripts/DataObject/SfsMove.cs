using Sfs2X.Entities.Data;

/// <summary>A move in the server's coordinates: columns 0-8 (a-i), rows 0-9.</summary>
public class SfsMove
{
    public string userName;
    public int fromCol;
    public int fromRow;
    public int toCol;
    public int toRow;
    public bool isCheck;

    public SfsMove()
    {
    }

    public SfsMove(SFSObject sfo)
    {
        userName = sfo.GetUtfString("userName");
        fromCol = sfo.GetInt("fromCol");
        fromRow = sfo.GetInt("fromRow");
        toCol = sfo.GetInt("toCol");
        toRow = sfo.GetInt("toRow");
        isCheck = sfo.ContainsKey("isCheck") && sfo.GetBool("isCheck");
    }

    /// <summary>From an engine's move such as "h2e2": column letter and row digit, from and to.</summary>
    public SfsMove(string move)
    {
        fromCol = move[0] - 'a';
        fromRow = move[1] - '0';
        toCol = move[2] - 'a';
        toRow = move[3] - '0';
    }
}
