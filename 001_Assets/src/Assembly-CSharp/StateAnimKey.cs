public enum StateAnimKey
{
    READY,
    START,
    ATTACK,
    ATTACKKING,
    WIN,
    LOSE,
    DRAW
}
