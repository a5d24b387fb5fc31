// What a banner, a news item or a shared link opens: the number the server sends as its type
// ("autoAction-<type>-<id>" in a link).
public enum AutoActionType
{
    NONE = 0,
    BATTLE = 1,
    BATTLE_VIEW = 2,
    HISTORY = 3,
    LESSON = 4,
    TOURNAMENT = 5,
    CLAN = 6,
    PLAYERINFO = 7,
    ADS = 8,
    OTHER = 9
}
