// The store ids of card items: DEFENSE_ARENA less the CARD prefix is the item's image id.
public static class ProductBaseId
{
    public const string CARD = "callania.tuongky.";
    public const string DEFENSE_ARENA = "callania.tuongky.defensearena";
}
