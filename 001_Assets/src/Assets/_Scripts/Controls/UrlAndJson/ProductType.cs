// The kind of a shop or bag item: the number the server sends as product_type_id (BOARD 2, AVATAR 3 as the game
// sends them), in the order the game's switches list the kinds.
public enum ProductType
{
    GOLD = 1,
    BOARD = 2,
    AVATAR = 3,
    BORDER = 4,
    STICKER = 5,
    VIP = 6,
    CARD = 7,
    PACKAGE = 8,
    PUZZLE = 9,
    THEME = 10,
    GOLD_CALLANIA = 11
}
