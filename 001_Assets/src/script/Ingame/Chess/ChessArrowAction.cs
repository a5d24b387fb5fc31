public enum ChessArrowAction
{
    LESSON,
    PUZZLE,
    EVALSCORE
}
