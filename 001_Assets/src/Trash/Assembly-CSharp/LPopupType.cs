// The terms of LPopup's titles and buttons that the lobby passes by name.
public static class LPopupType
{
    public const string NOTIFICATION = "NOTIFICATION";
    public const string PURCHASE = "PURCHASE";
    public const string PURCHASE_NOW = "PURCHASE_NOW";
    public const string SKIP = "SKIP";
}
