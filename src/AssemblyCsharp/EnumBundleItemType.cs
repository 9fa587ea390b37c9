/// <summary>
/// Older name of the bundle item types.
/// </summary>
public static class EnumBundleItemType
{
    public const BundleItemType ITEM = BundleItemType.OBJECT;
}
