/// <summary>
/// The tabs of the shop.
/// </summary>
public enum ShopTabIndex
{
    BUILD,
    SMART,
    CHEST,
    EGG,
    CUSTOM_JOY,
    CUSTOM_KALA
}
