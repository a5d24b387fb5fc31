public enum ChessType
{
    NONE,
    BISHOP,
    CANNON,
    GUARD,
    KING,
    KNIGHT,
    ROOK,
    SOLDIER
}
