using Sfs2X.Entities.Data;
using UnityEngine;

/// <summary>A piece in the server's coordinates; rank is the server's name of its kind (ChessBase.GetServerStringType), "NONE" while hidden.</summary>
public class SfsPiece
{
    public int col;
    public int row;
    public bool isRed;
    public string rank;
    public bool isUp;

    public SfsPiece()
    {
    }

    public SfsPiece(SFSObject sfo)
    {
        col = sfo.GetInt("col");
        row = sfo.GetInt("row");
        isRed = sfo.GetBool("isRed");
        rank = sfo.GetUtfString("rank");
        isUp = sfo.ContainsKey("isUp") && sfo.GetBool("isUp");
    }

    public SfsPiece(DGameLogChess chess)
    {
        col = chess.col;
        row = chess.row;
        isRed = chess.isRed;
        rank = chess.rank;
        isUp = chess.isUp;
    }

    public SfsPiece(ChessBase chess, Vector2Int position)
    {
        col = position.x;
        row = position.y;
        isRed = chess.player == ChessPlayer.RED;
        rank = chess.GetServerStringType();
        isUp = chess.isUp;
    }

    public SFSObject GetSFSObject()
    {
        SFSObject sfo = new SFSObject();
        sfo.PutInt("col", col);
        sfo.PutInt("row", row);
        sfo.PutBool("isRed", isRed);
        sfo.PutUtfString("rank", rank);
        sfo.PutBool("isUp", isUp);
        return sfo;
    }
}
