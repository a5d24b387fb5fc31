/// <summary>The game's data while it runs: the configs of the version file, the player's settings.</summary>
public class DatabaseManager
{
    public static SGameConfig _gameConfig;
    public static SCreateRoomConfig _createRoomConfig;
    public static SClanConfig _clanConfig;
    public static SSetting _setting;
}
