public enum GamePlayType
{
    CO_NGUA,
    CO_UP
}
