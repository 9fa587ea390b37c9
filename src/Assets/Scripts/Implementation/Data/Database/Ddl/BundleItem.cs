/// <summary>
/// One item of a bundle: an object ID, or a currency with its amount.
/// </summary>
public class BundleItem
{
    public string BundleItemID;
    public BundleItemType Type;
    public int Amount;

    public BundleItem(string bundleItemID, BundleItemType type, int amount)
    {
        BundleItemID = bundleItemID;
        Type = type;
        Amount = amount;
    }
}
