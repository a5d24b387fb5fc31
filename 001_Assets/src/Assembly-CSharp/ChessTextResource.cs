/*
 * Maps a side and a piece type to the sprite that shows that piece's label.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Data", menuName = "ScriptableObjects/ChessTextResource", order = 2)]
public class ChessTextResource : ScriptableObject
{
    public Sprite[] sprChessReds;

    public Sprite[] sprChessBlacks;

    public Sprite GetSpriteChessText(ChessPlayer player, ChessType type)
    {
        if (type == ChessType.NONE)
        {
            return null;
        }
        switch (player)
        {
            case ChessPlayer.RED:
                return sprChessReds[(int)type];
            case ChessPlayer.BLACK:
            default:
                return sprChessBlacks[(int)type];
        }
    }
}
