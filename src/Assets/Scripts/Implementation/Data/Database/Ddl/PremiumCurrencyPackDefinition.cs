/*
 * Builds purchasable store packs from the rows of a bundled text spreadsheet, one object per row,
 * and registers them in the static Definitions list and in DefinitionMap keyed by UnityID.
 * LoadDefinitions has to run first: UpdateWithRemoteStoreData and the static getters read only
 * from DefinitionMap. UpdateWithRemoteStoreData later matches each store product's id against
 * those UnityID keys and overwrites the placeholder price and title with the store's localized
 * text. The Is* properties classify a pack purely from its UnityID, by exact match or by prefix.
 */
using System;
using System.Collections.Generic;
using Fabric.Crashlytics;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;

public class PremiumCurrencyPackDefinition
{
    private const string k_DataResourceFileName = "_Data_Catalog - Dragon Gems";
    private const string k_TabName = "Catalog - Dragon Gems";

    public static List<PremiumCurrencyPackDefinition> Definitions = new List<PremiumCurrencyPackDefinition>();

    public static UberDictionary<string, PremiumCurrencyPackDefinition> DefinitionMap =
        new UberDictionary<string, PremiumCurrencyPackDefinition>("DefinitionMap", "PremiumCurrencyPackDefinition");

    private PrefabRef _iconPrefabRef;

    public string ValueStampText = string.Empty;
    public GameObject ParticlesOnGotGemsDialog;
    public int SubscriptionDays;

    public string UnityID;
    public string AppleProductID;
    public string GooglePlayProductID;
    public int NumberOfGems;
    public string DebugAnalyticsStoreItemName;
    public bool LimitToOne;
    public string SaveID;
    public float Cost;
    public string SizzleTextLocKey;
    public bool updatedWithRemote;
    public string LocalizedCost = "???";
    public string LocalizedProductName = "???";
    /// <summary>
    /// Stays Consumable unless the "Type" cell reads exactly "One Time" or "Subscription"; any
    /// other text keeps the default.
    /// </summary>
    public ProductType ProductType;
    public List<BundleItem> BundleItems = new List<BundleItem>();
    /// <summary>
    /// Null when the sheet has no "Tag" column, and an empty list when the column exists but this
    /// row's cell yields no array.
    /// </summary>
    public List<string> Tags;
    public bool IsCurrencyPack;

    public PremiumCurrencyPackDefinition(ExcelRow row)
    {
        UnityID = (string) row["Unity ID"];
        SaveID = (string) row["Save ID"];
        ProductType = ProductType.Consumable;
        if (row["Type"].HasValue)
        {
            if ((string) row["Type"] == "One Time")
            {
                ProductType = ProductType.NonConsumable;
            }

            if ((string) row["Type"] == "Subscription")
            {
                ProductType = ProductType.Subscription;
            }
        }

        string iconPrefabName = (string) row["Icon Prefab"];
        if (!string.IsNullOrEmpty(iconPrefabName))
        {
            _iconPrefabRef = new PrefabRef(iconPrefabName);
        }

        NumberOfGems = (int) row["Amount"];
        AppleProductID = (string) row["AppleID"];
        GooglePlayProductID = (string) row["GooglePlayID"];
        DebugAnalyticsStoreItemName = (string) row["Analytics Name"];
        LimitToOne = (bool) row["Limite to One?"];
        SizzleTextLocKey = (string) row["Key - Sizzle"];
        IsCurrencyPack = (bool) row["Currency Pack?"];

        Cost = (float) row["Cost"];

        string particlesName = (string) row["Particle on Buy"];
        ParticlesOnGotGemsDialog = string.IsNullOrEmpty(particlesName) ? null : PrefabDB.GetPrefab(particlesName);

        // Left at 0 when the cell is blank, and IsSubscription then reports false even if
        // ProductType is Subscription.
        if (row["Subscription Days"].HasValue)
        {
            SubscriptionDays = (int) row["Subscription Days"];
        }

        ValueStampText = (string) row["Value Sticker Multiple"];

        // Checks that the column exists rather than that the cell has a value, so Tags can be
        // non-null yet empty.
        if (row.HasColumn("Tag"))
        {
            Tags = new List<string>();
            var tagList = row["Tag"].StringArray();
            if (tagList != null)
            {
                Tags.AddRange(tagList);
            }
        }

        // Each of the three slot pairs adds at most one item, so a row yields between zero and
        // three BundleItems.
        TryLoadBundleItem(row, "Bundle Item 1", "Bundle Item 1 Count");
        TryLoadBundleItem(row, "Bundle Item 2", "Bundle Item 2 Count");
        TryLoadBundleItem(row, "Bundle Item 3", "Bundle Item 3 Count");
    }

    public string IconPrefab
    {
        get { return _iconPrefabRef != null ? _iconPrefabRef.Name : null; }
    }

    public bool HasValueStamp
    {
        get { return ValueStampText != string.Empty; }
    }

    public bool IsPremiumLand
    {
        get { return UnityID.Equals("premium_land"); }
    }

    public bool IsPremiumLand2
    {
        get
        {
            // These three ids are the variants that GetPremiumLand2Definition chooses between.
            return UnityID.Equals("premium_land_2a") ||
                   UnityID.Equals("premium_land_2b") ||
                   UnityID.Equals("premium_land_2c");
        }
    }

    public bool IsPremiumLand3
    {
        get { return UnityID.Equals("premium_land_3"); }
    }

    public bool IsStarterPack
    {
        get { return UnityID.Equals("starter_pack"); }
    }

    public bool IsBabyDragonPack
    {
        get { return UnityID.Equals("baby_dragons_1"); }
    }

    public bool IsBabyDragonPack2
    {
        get { return UnityID.Equals("baby_dragons_2"); }
    }

    public bool IsBabyDragonPack3
    {
        get { return UnityID.Equals("baby_dragons_3"); }
    }

    public bool IsAlarmBonus
    {
        get { return UnityID.StartsWith("alarm_bonus_", StringComparison.Ordinal); }
    }

    public bool IsEventOffer
    {
        get { return UnityID.StartsWith("event_offer"); }
    }

    public bool IsTimedBundle
    {
        get { return UnityID.StartsWith("timedbundlechest_"); }
    }

    public bool IsCRMOffer
    {
        get { return UnityID.StartsWith("crm_offer"); }
    }

    public bool IsCRMPremiumLandOffer
    {
        get { return UnityID.StartsWith("crm_premium_land_offer"); }
    }

    public bool IsSubscription
    {
        get { return SubscriptionDays > 0; }
    }

    /// <summary>
    /// Skips the slot when its item cell is blank; a blank count cell means a count of 1, so an
    /// item with no count gives one item.
    /// </summary>
    private void TryLoadBundleItem(ExcelRow row, string headerItemID, string headerItemCount)
    {
        if (!row[headerItemID].HasValue)
        {
            return;
        }

        string itemID = (string) row[headerItemID];
        int count = 1;
        if (row[headerItemCount].HasValue)
        {
            count = (int) row[headerItemCount];
        }

        BundleItems.Add(new BundleItem(itemID, BundleItemType.IN_GAME_ITEM, count));
    }

    public void SetLocalizedNameAndCost(Product item)
    {
        UnityEngine.Debug.Log("SetLocalizedNameAndCost==" + item.definition.id);
        // An empty store price string falls back to the same "???" placeholder the field starts
        // with.
        LocalizedCost = item.metadata.localizedPriceString == string.Empty
            ? "???"
            : item.metadata.localizedPriceString;
        LocalizedProductName = item.metadata.localizedTitle;
    }

    public static void LoadDefinitions()
    {
        var databaseCurrencyPack = new ExcelTextDatabase(new string[1] {k_DataResourceFileName});
        foreach (ExcelRow excelRow in databaseCurrencyPack.Rows)
        {
            // Rows with no AppleID are dropped before any object is built from them.
            if (!excelRow["AppleID"].HasValue)
            {
                continue;
            }

            var premiumCurrencyPackDefinition = new PremiumCurrencyPackDefinition(excelRow);
            // Rows whose tags GGIAPStoreHelper rejects are dropped, and when several rows share a
            // UnityID the first one kept wins. Because of the key check, a second call adds no
            // duplicates to Definitions.
            if (!GGIAPStoreHelper.IsValidTag(premiumCurrencyPackDefinition.Tags) ||
                DefinitionMap.ContainsKey(premiumCurrencyPackDefinition.UnityID))
            {
                continue;
            }

            Definitions.Add(premiumCurrencyPackDefinition);
            DefinitionMap.Add(premiumCurrencyPackDefinition.UnityID, premiumCurrencyPackDefinition);
        }
    }

    public static void UpdateWithRemoteStoreData()
    {
        UnityEngine.Debug.Log("UpdateWithRemoteStoreData===");
        var remoteStoreProducts = Billing.RemoteStoreProducts;
        // One error covers the whole batch when there is nothing to apply; no definition gets
        // updated and updatedWithRemote stays false on every one.
        if (remoteStoreProducts == null || remoteStoreProducts.all == null || remoteStoreProducts.all.Length == 0)
        {
            GuiManager.ErrorMessage(
                "Could not update PremiumCurrencyPackDefinitions with remote store data. Data was null or empty.");
        }
        else
        {
            foreach (var product in remoteStoreProducts.all)
            {
                string id = product.definition.id;
                // Store product ids have to equal a UnityID; a product with no matching definition
                // is reported and the loop moves on to the next product.
                if (!DefinitionMap.ContainsKey(id))
                {
                    GuiManager.ErrorMessage("Premium Currency Pack Definition not found for: " + id);
                }
                else
                {
                    var packDefinition = DefinitionMap[id];
                    packDefinition.SetLocalizedNameAndCost(product);
                    packDefinition.updatedWithRemote = true;
                }
            }
        }
    }

    public static PremiumCurrencyPackDefinition GetPremiumLandDefinition()
    {
        return DefinitionMap["premium_land"];
    }

    public static PremiumCurrencyPackDefinition GetPremiumLand2Definition()
    {
        // State 1 picks variant 2a and state 3 picks 2c; any other value, such as 0 or 2, falls
        // through to 2b.
        int version = MergeDragonsAppConfig.PREMIUM_LAND_2_STATE;

        if (version == 1)
        {
            return DefinitionMap["premium_land_2a"];
        }
        else if (version == 3)
        {
            return DefinitionMap["premium_land_2c"];
        }
        else
        {
            return DefinitionMap["premium_land_2b"];
        }
    }

    public static PremiumCurrencyPackDefinition GetPremiumLand3Definition()
    {
        return DefinitionMap["premium_land_3"];
    }

    public static PremiumCurrencyPackDefinition GetStarterPackDefinition()
    {
        return DefinitionMap["starter_pack"];
    }

    public static PremiumCurrencyPackDefinition GetTimedEventOffer(string key)
    {
        return DefinitionMap[key];
    }

    public static PremiumCurrencyPackDefinition GetCRMOffer(string bundleId)
    {
        return DefinitionMap[bundleId];
    }
    
    public static PremiumCurrencyPackDefinition GetBundlePackDefinition(string i_bundlePremiumPackID)
    {
        // A null or empty id returns null without touching the map.
        if (!string.IsNullOrEmpty(i_bundlePremiumPackID))
        {
            return DefinitionMap[i_bundlePremiumPackID];
        }

        return null;
    }

    public static PremiumCurrencyPackDefinition GetTimedBundleChestDefinition(string id)
    {
        // Unlike the getters above, this uses TryGetValue, so an unknown id returns null instead
        // of going through the map's indexer.
        PremiumCurrencyPackDefinition val;
        DefinitionMap.TryGetValue(id, out val);
        return val;
    }
}
