public enum ChessPlayer
{
    RED,
    BLACK
}
