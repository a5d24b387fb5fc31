// The kinds of Callania purchase that MenuBarController.CallaniaPurchaseCheck checks.
public class Banner
{
    public static class TypePurchase
    {
        public const int GOLD = 1;
    }
}
