/*
 * Holds one board theme as an editor-created asset: table, piece and empty-slot sprites, label
 * placement, background, music, and the colors for names, move highlights and the waiting state.
 * GetSpriteChess picks a piece sprite by side and falls back to GetNone for empty squares.
 */
using UnityEngine;
using VKSdk;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/ChessResource", order = 1)]
public class ChessResource : ScriptableObject
{
    public Sprite sprTable;

    public Sprite sprChessRed;

    public Sprite sprChessBlack;

    public Sprite sprNoneRed;

    public Sprite sprNoneBlack;

    public string chessTextName;

    public Vector3 posText;

    [Space(10f)]
    public AudioClip musicBG;

    [Space(10f)]
    public Sprite sprBackground;

    public GameObject goBackground;

    public bool hideChair;

    [Space(10f)]
    public Color cName;

    public Color cOutline;

    public Color cShadow;

    [Space(10f)]
    public VKTMPFaceSetting faceSetting;

    public VKTMPOutlineSetting outlineSetting;

    public VKTMPUnderlaySetting underlaySetting;

    [Space(10f)]
    public Color cWaiting;

    [Space(10f)]
    public Color cLastMove1;

    public Color cLastMove2;

    public Color cCanMove;

    public Color cAttack;

    public Sprite GetSpriteChess(ChessPlayer player, ChessType type)
    {
        // An empty square gets the side's empty-slot sprite instead of a piece sprite, and so does
        // every square when the theme has no red piece sprite.
        if (type == ChessType.NONE || sprChessRed == null)
        {
            return GetNone(player);
        }
        switch (player)
        {
            case ChessPlayer.RED:
                return sprChessRed;
            case ChessPlayer.BLACK:
            default:
                return sprChessBlack;
        }
    }

    public Sprite GetNone(ChessPlayer player)
    {
        switch (player)
        {
            case ChessPlayer.RED:
                return sprNoneRed;
            case ChessPlayer.BLACK:
            default:
                return sprNoneBlack;
        }
    }
}
