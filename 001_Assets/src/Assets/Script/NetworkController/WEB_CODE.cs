// API codes under the names LUpdateName gives them (APICode holds the same codes).
public static class WEB_CODE
{
    public const string updateInfo = APICode.UPDATE_DISPLAYNAME;
}
