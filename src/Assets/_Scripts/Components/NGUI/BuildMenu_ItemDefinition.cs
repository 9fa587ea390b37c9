/*
 * Turns each row of the build catalog into a buildable item's definition, then works out its
 * unlock state and current price. Init_LoadDefinitions reads the spreadsheet resource and builds
 * one definition for each row that names a prefab. It appends the rows that pass its checks to
 * Component_NGUI_BuildMenu.MenuItemDefinitions. The unlock properties compare StarsToUnlock with
 * the stars earned and with whether the unlock for this SaveID was activated. GetCurrentCost
 * raises the base cost by the items already placed in one category.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.Components;
using I2.Loc;

using UnityObject = UnityEngine.Object;

// Unique definition of a buildable object
public class BuildMenu_ItemDefinition
{
    /// <summary>
    /// Resource name handed to ExcelTextDatabase in Init_LoadDefinitions.
    /// </summary>
    private const string k_DataResourceFileName = "_Data_Catalog - Build";

    public string SaveID;

    // ::: Constructor
    public BuildMenu_ItemDefinition(ExcelRow row)
    {
        // REQUIRED!!
        SaveID = (string)row["Save ID"];
        string prefabName = (string)row["Prefab"];
        _prefabRef = new PrefabRef(prefabName);

        CurrencyType = row["Currency"].Enum<CurrencyID>();
        BaseCost = (int)row["Cost"];
        CostIncrement = (int)row["Cost Increment"];
        StarsToUnlock = (int)row["Stars to Unlock"];
        // The category is only read when there is an increment; otherwise it keeps the enum
        // default, which GetCurrentCost ignores because HasCostIncrement is false. A missing
        // category is reported, but the definition is still built.
        if (CostIncrement > 0)
        {
            if (row["Cost Increment Category"].HasValue)
            {
                CostIncrementCategory = row["Cost Increment Category"].Enum<CategoryID>();
            }
            else
            {
                GuiManager.ErrorMessage("Expected build definition " + prefabName + " to have a Cost Increment Category because it has a Cost Increment.");
            }
        }

        BuildTime_Hours = (int)row["Build Hrs"];
        BuildTime_Mins = (int)row["Build Mins"];
        BuildTime_Seconds = (int)row["Build Secs"];

        _buildSitePrefabRef = new PrefabRef((string)row["Build Site Prefab"]);

        ShowInHomeMenu = (bool)row["Show in Home Menu"];
        ShowInLevelMenu = (bool)row["Show in Level Menu"];
        SpeedUpCost = (int)row["Speed Up Cost"];
        ObjectDef = MatchObjectDefinition.Definitions[prefabName];

        // Tags stays null when the sheet has no Tag column, and is an empty list when the column
        // exists but the cell yields no strings.
        if(row.HasColumn("Tag"))
        {
            Tags = new List<string>();
            var tags = row["Tag"].StringArray();
            if (tags != null) Tags.AddRange(tags);
        }
        
        order = (int)row["Order"];
    }

    public GameObject Prefab
    {
        get
        {
            if (_prefabRef == null) return null;

            return _prefabRef.Prefab;
        }
        }
        private PrefabRef _prefabRef;

    public string BuildSitePrefabName
    {
        get
        {
            return _buildSitePrefabRef != null ? _buildSitePrefabRef.Name : null;
            }
        }
        private PrefabRef _buildSitePrefabRef;

        // Which currency to use
    public CurrencyID CurrencyType;

    // How many hours, minutes, and seconds to wait
    public int BuildTime_Hours;
    public int BuildTime_Mins;
    public int BuildTime_Seconds;

    public int StarsToUnlock;

    /// <summary>
    /// Unlocked, Locked and ReadyToUnlock split items three ways. With StarsToUnlock 5 and 3 stars
    /// earned, the item is Locked. With 6 earned and no activation, it is ReadyToUnlock but not
    /// Unlocked. Once activated, or when it needs no stars, it is Unlocked.
    /// </summary>
    public bool Unlocked { get
        {
                return StarsToUnlock <= 0 || ShopSaveManager.DidPlayerActivateUnlock(SaveID);
            }
        }

    public bool ReadyToUnlock { get
        {
                // No stars, no unlock!
                if (StarsToUnlock <= 0)
                {
                    return false;
                }
                return !Locked && !ShopSaveManager.DidPlayerActivateUnlock(SaveID);
            }
        }

    public bool Locked { get
        {
                return LevelDataManager.TotalStarsEarned < StarsToUnlock && !ShopSaveManager.DidPlayerActivateUnlock(SaveID);
            }
        }

    public int UnlockIn { get
        {
                var starsNeeded = StarsToUnlock - LevelDataManager.TotalStarsEarned;
                return Math.Max(0, starsNeeded);
            }
        }

    public int SpeedUpCost;

    ////BUILD COST 
    public int BaseCost;
    public int CostIncrement;
    public CategoryID CostIncrementCategory;

    public bool HasCostIncrement => CostIncrement > 0;

    public bool ShowInHomeMenu;
    public bool ShowInLevelMenu;

    public MatchObjectDefinition ObjectDef;

    /// <summary>
    /// [LiveOps] Order of visibility within the home or level menu.
    /// </summary>
    public int order;

    public List<string> Tags;

    // :::: Populate Item Definitions
    public static void Init_LoadDefinitions()
    {
        var excelDB = new ExcelTextDatabase(k_DataResourceFileName);
        var saveId = new List<string>();

        var rows = excelDB.Rows;

        foreach (var row in rows)
        {
            // Only enter this if a Prefab name exists
            if (!row["Prefab"].HasValue) continue;

            var definition = new BuildMenu_ItemDefinition(row);
            // The first row with a given SaveID wins. A row dropped by the tag check records no
            // SaveID, so a later row with the same SaveID can still get in.
            if(saveId.Contains(definition.SaveID)) continue;
            if (!GGIAPStoreHelper.IsValidTag(definition.Tags)) continue;

            // Add the item to the library
            Component_NGUI_BuildMenu.MenuItemDefinitions.Add(definition);
            saveId.Add(definition.SaveID);
        }
    }

    /// <summary>
    /// Each placed object in CostIncrementCategory adds 3 to the power of its level minus one, with
    /// level 0 treated like 1, and the sum is multiplied by CostIncrement. Example: base 100,
    /// increment 10, items at levels 1, 2 and 3 give 1 + 3 + 9 = 13, so the cost is 100 + 130 =
    /// 230.
    /// </summary>
    public int GetCurrentCost()
    {
        var current = this.BaseCost;
        if (!HasCostIncrement) return current;
        if (!DrawnObject.CategoryObjects.ContainsKey(CostIncrementCategory)) return current;

        var list = DrawnObject.CategoryObjects[CostIncrementCategory];
        var subtotal = 0;
        foreach (var obj in list)
        {
            var itemLevel = obj.Definition.ItemLevel;
            if (itemLevel > 0) itemLevel--;
            subtotal += (int)Math.Pow(3, itemLevel);
        }

        current += subtotal * CostIncrement;

        return current;
    }
}
