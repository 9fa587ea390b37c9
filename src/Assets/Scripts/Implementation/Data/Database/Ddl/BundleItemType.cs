/// <summary>
/// What a bundle item gives: an in-game object (dragon, chest, ...) or an amount of a currency.
/// </summary>
public enum BundleItemType
{
    OBJECT,
    COIN,
    GEM,
    STONE,
    IN_GAME_ITEM = OBJECT
}
