using System.Collections.Generic;

/// <summary>
/// A bundle the player can buy: its items and how it is paid for.
/// </summary>
public class BundleData
{
    public class BundleConfig
    {
        public BundlePurchaseType PurchaseType;
        public int GemCost;
    }

    public string ID;
    public List<BundleItem> BundleItems = new List<BundleItem>();
    public BundleConfig Config = new BundleConfig();
}
