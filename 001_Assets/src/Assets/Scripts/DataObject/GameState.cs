public enum GameState
{
    INIT,
    WAITING,
    PLAYING,
    GAMEOVER
}
