// Where LChat is opened from.
public enum ChatUIPosition
{
    INGAME,
    INLOBBY,
    INCLAN
}
