/// <summary>
/// Carries two flags, isMaster and isRed, with no behaviour of its own.
/// </summary>
public class GameData
{
    public bool isMaster;
    public bool isRed;
}
