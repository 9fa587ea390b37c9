/*
 * Drives the timed shop. TimedShopMenu_ItemDefinition.Init_LoadDefinitions reads the spreadsheet
 * into per-slot lists on Component_NGUI_TimedShopMenu, and SetInfo binds each scroll item to one
 * definition. The saved entry for that definition, fetched from ShopSaveManager, gives the
 * purchase count that sets price, remaining quantity and sold-out state. A press passes sold-out,
 * mystery-reveal and affordability checks and an optional confirmation popup, then reaches
 * CompletePurchase, which spawns the item, charges, records the purchase and refreshes the menu
 * items. The mystery item ticks each of the first three saved entries that is sold out.
 */
using UnityEngine;
using I2.Loc;
using BrataRen.MergeDragons;
using System.Collections.Generic;
using System.Linq;
using System;
using BrataRen.MergeDragons.UI;
using BrataRen.MergeDragons.Saving;

public class Component_NGUI_TimedShopMenu_Mystery_Item : MonoBehaviour
{
    public GameObject[] TickGameObjects;

    /// <summary>
    /// Needs at least three saved entries and three tick objects; with fewer entries the ticks are
    /// left as they were.
    /// </summary>
    public void RefreshTicks()
    {
        if (ShopSaveManager.SmartTimedShopEntries.Count < 3)
            return;

        //Set the current ticks
        for (var i = 0; i < 3; i++)
        {
            var entry = ShopSaveManager.SmartTimedShopEntries[i];
            TickGameObjects[i].SetActive(entry.m_timesPurchased >= entry.m_saleLimit);
        }
    }
}

/// <summary>
/// Controls the button on the shop menu that controls the item swiper
/// </summary>
public class Component_NGUI_TimedShopMenu_Scroll_Item : MonoBehaviour
{
    public UIButton m_button;
    public Component_NGUI_DrawnObjectIcon m_drawnShopItemIcon;
    public Component_NGUI_DrawnObjectIcon m_drawnCurrencyIcon;
    public UIButtonScale m_buttonScaler;
    public UIButtonScale m_lockScaler;
    public UILabel m_itemName;
    public UILabel m_itemLevel;
    public UILabel m_itemDesc;
    public UILabel m_cost;
    public UILabel m_soldOutItemName;
    public UILabel m_soldOutItemLevel;

    public GameObject m_rays;

    public GameObject m_container_lockedState;
    public GameObject m_container_unlockedItems;
    public GameObject m_container_soldOut;
    public UILabel m_quantityLeft;

    public ShopButtonID m_currentShopFilter;
    public int CurrentCost; // need to save this off for track

    TimedShopMenu_ItemDefinition m_itemDefinition;
    /// <summary>
    /// True while the mystery cover is shown; the first press only lifts the cover and a second
    /// press buys.
    /// </summary>
    bool m_isMysteryLocked;
    /// <summary>
    /// Blocks repeat presses from the start of a purchase until CompletePurchase finishes or the
    /// confirmation popup's other callback clears it.
    /// </summary>
    bool _purchaseInProgress;

    public void Event_Pressed()
    {
        // A sold-out entry ignores presses; with no save entry the press goes on.
        SaveData_TimedShopEntry timedShopEntry = ShopSaveManager.GetSaveDataForTimedShopDefinition(m_itemDefinition);
        if (timedShopEntry != null)
        {
            if (timedShopEntry.m_timesPurchased >= timedShopEntry.m_saleLimit)
                return;
        }

        if (m_itemDefinition.Locked || _purchaseInProgress)
            return;

        // ReadyToUnlock is fixed to false on TimedShopMenu_ItemDefinition, so with that definition
        // this unlock branch is not taken.
        if (m_itemDefinition.ReadyToUnlock)
        {
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Unlock, 1);
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_LevelComplete_1, 1);
            ShopSaveManager.NewUnlockActivated(m_itemDefinition.LootOrPrefabId);
            UpdateInfo();
            Globals.CreateParticlesOverUI("ParticleRoot_ChestUnlock", m_itemName, m_button.gameObject);
            Currencies.UpdateShopPips();

            return;
        }

        if (m_isMysteryLocked)
        {
            SetMysteryItemLocked(false);
            return;
        }

        GGAnalyticsHelper.SendStoreFunnelEvent(
            m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop",
            "itemClicked",
            m_itemDefinition.ObjectDef,
            -1L, // not available here
            Game.GameState == GameStateID.WorldMap ? "map" : "in_game"
        );

        // Only a premium shortfall is caught here; for other currencies the button is already
        // disabled by UpdateInfo when the item is unaffordable.
        if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
        {
            Currencies.ShowNotEnoughPremiumCurrency();

            GGAnalyticsHelper.SendStoreFunnelEvent(
                m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop",
                "fail",
                m_itemDefinition.ObjectDef,
                -1L, // not available here
                Game.GameState == GameStateID.WorldMap ? "map" : "in_game"
            );

            return;
        }
        // Set before either path so that a second press while the confirmation popup is open is
        // ignored.
        _purchaseInProgress = true;

        // Non-premium items are bought at once, without confirmation.
        if (m_itemDefinition.CurrencyType != CurrencyID.Premium)
        {
            CompletePurchase();
        }
        else
        {
            TryConfirmPurchase();
        }
    }

    private void TryConfirmPurchase()
    {
        string header = ScriptLocalization.Script.Dialog_ConfirmPurchase_Header;
        string body = ScriptLocalization.Script.Dialog_ConfirmPurchase_Body;

        body = body.Replace("{NAME}", m_itemDefinition.ObjectDef.Name);

        //If free, skip the confirmation
        if (CurrentCost == 0)
        {
            CompletePurchase();

        }
        else
        {

            // The popup gets CompletePurchase and ResetPurchaseInProgressFlag as its last two
            // arguments, and the body already has {NAME} replaced by the item name.
            PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(
                header,
                body,
                m_itemDefinition.CurrencyType,
                CurrentCost,
                true,
                m_itemDefinition.ObjectDef,
                true,
                CompletePurchase,
                ResetPurchaseInProgressFlag
            ), PopupAdditionMode.STACK);
        }
    }

    private void CompletePurchase()
    {
        // Checked again because the balance may have changed while the confirmation popup was
        // open.
        if (!Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) && m_itemDefinition.CurrencyType == CurrencyID.Premium)
        {
            Currencies.ShowNotEnoughPremiumCurrency();

            GGAnalyticsHelper.SendStoreFunnelEvent(
                m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop",
                "fail",
                m_itemDefinition.ObjectDef,
                -1L, // not available here
                Game.GameState == GameStateID.WorldMap ? "map" : "in_game"
            );

            return;
        }
        int footerSize;
        // The footer height comes from the egg menu or the regular shop menu, whichever shop
        // button was pressed last.
        if (Component_NGUI_ShopMenu.s_mostRecentShopButton == ShopButtonID.EggShop)
            footerSize = Singleton<InLevel_UIEventHandler>.Instance.EggMenu_BG.height;
        else
            footerSize = Singleton<InLevel_UIEventHandler>.Instance.ShopMenu_BG.height;

        int footerPixels = (int)GuiManager.GuiPixelsToScreenPixels(footerSize);
        int footerHalfPixels = footerPixels / 2;
        Vector3 itemCenterPos = GuiManager.GetScreenCenterInScreenSpace();
        // Moves the spawn point half a footer above the screen centre, which is the centre of the
        // area above the footer: a 200-pixel footer moves it up 100 pixels.
        itemCenterPos = new Vector3(itemCenterPos.x, itemCenterPos.y + footerHalfPixels, itemCenterPos.z);
        Vector3 itemCenterPosInWorldSpace = CameraManager.Camera.ScreenToWorldPoint(itemCenterPos);
        DrawnObject dObj = DrawnObject.CreateInFreeCell(
            m_itemDefinition.PrefabName,
            PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"),
            true,
            true,
            true,
            itemCenterPosInWorldSpace,
            0.5f,
            false
        );
        FloatingText.CreateInfoText("+" + dObj.Definition.Name + "!", InfoTextColorID.Green, dObj, TextAppearLocationID.Right);
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop, 1);
        CameraManager.Instance.SetFollowTarget(dObj);
        CameraManager.Instance.SetCameraCenterOffset(0, 0, footerPixels, 0); // Camera goes to the middle of the visible game area

        // Charges CurrentCost as last set by UpdateInfo, before PurchaseSmartTimedShopItem records
        // this purchase, so the charge uses the price from before this purchase.
        Currencies.Charge(m_itemDefinition.CurrencyType, CurrentCost, EnumEconSpendType.BUY_ITEM_KALA, m_itemDefinition.ObjectDef);

        Track.PurchasedStoreOrBuildItem(m_itemDefinition.PrefabName, CurrentCost, m_itemDefinition.CurrencyType);
        ShopSaveManager.PurchaseSmartTimedShopItem(m_itemDefinition);
        Component_NGUI_TimedShopMenu.UpdateAllMenuItems();
        GGAnalyticsHelper.SendStoreFunnelEvent(
            m_currentShopFilter == ShopButtonID.EggShop ? "egg_shop" : "shop",
            "success",
            m_itemDefinition.ObjectDef,
            -1L, // not available here
            Game.GameState == GameStateID.WorldMap ? "map" : "in_game"
        );

        ResetPurchaseInProgressFlag();

        PurchaseHistoryManager.IncPurchaseCount(m_itemDefinition.ObjectDef.Name);
    }

    private void ResetPurchaseInProgressFlag()
    {
        _purchaseInProgress = false;
    }

    /// <summary>
    /// Swaps the cover and item containers and hides the icon and rays under the cover; lifting the
    /// cover turns the rays on whatever the rarity.
    /// </summary>
    private void SetMysteryItemLocked(bool isLocked)
    {
        m_container_lockedState.SetActive(isLocked);
        m_container_unlockedItems.SetActive(!isLocked);

        m_isMysteryLocked = isLocked;

        m_drawnShopItemIcon.gameObject.SetActive(!isLocked);
        m_rays.gameObject.SetActive(!isLocked);
    }

    /// <summary>
    /// SetMysteryItemLocked runs before the rays line below, so on binding the rays follow the
    /// Epic-or-rarer rule rather than the cover state.
    /// </summary>
    public void SetInfo(TimedShopMenu_ItemDefinition def, bool isMysteryLocked)
    {
        m_itemDefinition = def;

        SetMysteryItemLocked(isMysteryLocked);

        m_itemName.text = m_itemDefinition.ObjectDef.Name;

        m_itemName.color = m_itemDefinition.ObjectDef.Rarity.TextColor;
        m_itemName.effectColor = m_itemDefinition.ObjectDef.Rarity.TextShadowColor;

        // Items without a visible level get an empty level label; the sold-out view below repeats
        // the same name, colours and level.
        m_itemLevel.text = (m_itemDefinition.ObjectDef.HasVisibleLevel == false) ? 
            string.Empty : 
            ScriptLocalization.Script.ObjectLevelLabel +
                " " +
                m_itemDefinition.ObjectDef.VisibleLevel;

        m_itemDesc.text = m_itemDefinition.ObjectDef.DescriptionShort_Base;

        m_soldOutItemName.text = m_itemDefinition.ObjectDef.Name;

        m_soldOutItemName.color = m_itemDefinition.ObjectDef.Rarity.TextColor;
        m_soldOutItemName.effectColor = m_itemDefinition.ObjectDef.Rarity.TextShadowColor;
        m_soldOutItemLevel.text = (m_itemDefinition.ObjectDef.HasVisibleLevel == false) ?
            string.Empty :
            ScriptLocalization.Script.ObjectLevelLabel +
                " " +
                m_itemDefinition.ObjectDef.VisibleLevel;

        DrawnObject.CreateIcon_ForNGUI(m_itemDefinition.ObjectDef.PrefabName, m_drawnShopItemIcon, true);
        DrawnObject.CreateIcon_ForNGUI(Currencies.CurrencyIconPrefabs[m_itemDefinition.CurrencyType], m_drawnCurrencyIcon, false);

        // Because Unlocked is always true, this shows rays only for Epic or rarer items.
        m_rays.SetActive(m_itemDefinition.Unlocked && m_itemDefinition.ObjectDef.Rarity.Rareness >= RarityID.Epic);

        UpdateInfo();
    }

    public void UpdateInfo()
    {
        SaveData_TimedShopEntry timedShopEntry = ShopSaveManager.GetSaveDataForTimedShopDefinition(m_itemDefinition);
        // Quantity left is the sale limit minus purchases, so a limit of 3 with 1 bought shows 2.
        // At the limit the item switches to its sold-out view, and an item with no save entry is
        // hidden entirely.
        if (timedShopEntry != null)
        {
            m_quantityLeft.text = string.Format(ScriptLocalization.Script.Smart_Timed_Shop_Quantity_Left, timedShopEntry.m_saleLimit - timedShopEntry.m_timesPurchased);
            if (timedShopEntry.m_timesPurchased >= timedShopEntry.m_saleLimit)
            {
                m_container_unlockedItems.SetActive(false);
                m_container_soldOut.SetActive(true);
            }
        }
        else
        {
            gameObject.SetActive(false);
        }

        // Handle changes to the price, if an increment or purchase counter is used. Assumes an definition's price will never decrease in-game
        UpdateCost();

        if (CurrentCost > 0)
        {
            // The n0 format adds digit grouping with no decimals, so 12500 becomes 12,500 under an
            // English culture.
            m_cost.text = string.Format("{0:n0}", CurrentCost);
        }
        else
        {
            m_cost.text = ScriptLocalization.Script.FreeExclamation;
        }

        // Premium always counts as affordable, so its button stays pressable and Event_Pressed
        // shows the shortage popup instead; premium items are still disabled while purchasing is
        // not allowed.
        bool canAfford = Currencies.CanAfford(m_itemDefinition.CurrencyType, CurrentCost) ||
            m_itemDefinition.CurrencyType == CurrencyID.Premium;
        bool isBlockedByPurchaseMode = (m_itemDefinition.CurrencyType == CurrencyID.Premium) && !Game.CanMakePurchase();

        if (((canAfford && m_itemDefinition.Unlocked) || m_itemDefinition.ReadyToUnlock) && !isBlockedByPurchaseMode)
        {
            // Colours change only when the enabled state flips.
            if (!m_button.isEnabled)
            {
                m_button.isEnabled = true;
                m_cost.color = Currencies.Color_CurrencyText;
            }
        }
        else
        {
            if (m_button.isEnabled)
            {
                m_button.isEnabled = false;
                m_cost.color = Currencies.Color_CurrencyTextUnaffordable;
            }
        }

        // ReadyToUnlock is always false on this definition, so the lock scaler ends up disabled.
        m_lockScaler.enabled = m_itemDefinition.ReadyToUnlock;
    }

    private void UpdateCost()
    {
        CurrentCost = m_itemDefinition.GetCurrentCost();
    }
}

/// <summary>
/// Holds one timed-shop spreadsheet row: its slot, pricing rule, discovery requirement and the
/// prefab or loot table it sells.
/// </summary>
public class TimedShopMenu_ItemDefinition
{
    private const string k_DataResourceFileName = "_Data_TimedShop";

    public string TimedShopId;
    public string LootOrPrefabId;
    public string Slot;
    public int Weight;
    public CurrencyID CurrencyType;
    public int BaseCost;
    public int CostIncrement;
    public RangeI SaleLimitRange;
    public int SaleLimit;

    public string PrefabName;
    public string PrefabId;
    public string LootId;
    public MatchObjectDefinition ObjectDef;

    /// <summary>
    /// The default of -1 keeps the cap check in GetCurrentCost from applying to any non-negative
    /// BaseCost.
    /// </summary>
    public int CostCap = -1;

    /// <summary>
    /// Null when the row has no requirement or names an unknown object; CanShowInShop then lets the
    /// item show.
    /// </summary>
    public MatchObjectDefinition RequireDiscoveryOf;

    public List<string> Tags;

    public TimedShopMenu_ItemDefinition(ExcelRow row)
    {
        TimedShopId = (string)row["Timed Shop ID"];
        LootOrPrefabId = (string)row["Loot or Prefab ID"];
        Slot = (string)row["Price Tier"];
        Weight = (int)row["Weight"];
        SaleLimitRange = (RangeI)row["Sale Limit Range"];

        CurrencyType = row["Currency"].Enum<CurrencyID>();
        BaseCost = (int)row["Base Cost"];
        CostIncrement = (int)row["Cost Increment"];

        // Second: parse prefab name/id from the Loot or Prefab ID
        if (LootTable.LootTables.ContainsKey(LootOrPrefabId))
        {
            // A loot-table id is kept as LootId and leaves PrefabId and ObjectDef null; only a
            // plain prefab id resolves an object definition.
            LootId = LootOrPrefabId;
        }
        else
        {
            PrefabId = LootOrPrefabId;
            ObjectDef = MatchObjectDefinition.Definitions[PrefabId];
        }

        // Get Tags
        Tags = new List<string>();

        // The Tag column is optional; a missing column or empty cell leaves Tags empty rather than
        // null.
        if (row.HasColumn("Tag"))
        {
            string[] tags = row["Tag"].StringArray();
            if (tags != null)
                Tags.AddRange(tags);
        }

        // An unknown discovery id is reported and otherwise ignored.
        if (row["Required Discovery"].HasValue)
        {
            string id = (string)row["Required Discovery"];
            if (MatchObjectDefinition.Definitions.ContainsKey(id) == false)
            {
                GuiManager.ErrorMessage("Shop data has a bad entry in _Required Discovery_ of: " + id);
            }
            else
            {
                RequireDiscoveryOf = MatchObjectDefinition.Definitions[id];
            }
        }
    }

    /// <summary>
    /// These three properties are fixed: timed shop items are always unlocked, never ready to
    /// unlock and never locked.
    /// </summary>
    public bool Unlocked
    {
        get
        {
            return true;
        }
    }

    public bool ReadyToUnlock
    {
        get
        {
            return false;
        }
    }

    public bool Locked
    {
        get
        {
            return false; // smart shop has locks ignored, so can never be locked
        }
    }

    public int GetCurrentCost()
    {
        // The price is BaseCost plus CostIncrement for each recorded purchase: a base of 100, an
        // increment of 50 and 2 purchases give 200. With no save entry the price is BaseCost.
        int trueCost = BaseCost;
        // use cost cap between the min and max
        if (CostCap >= BaseCost && trueCost > CostCap)
        {
            trueCost = CostCap;
        }
        SaveData_TimedShopEntry saveData = ShopSaveManager.GetSaveDataForTimedShopDefinition(this);
        int sacleIcrement = 0;
        if (saveData != null)
        {
            sacleIcrement = saveData.m_timesPurchased * CostIncrement;
        }

        return trueCost + sacleIcrement;
    }

    /// <summary>
    /// Rows without a Timed Shop ID are skipped; this method appends to the slot lists without
    /// clearing them.
    /// </summary>
    public static void Init_LoadDefinitions()
    {
        ExcelTextDatabase excel = new ExcelTextDatabase(k_DataResourceFileName);
        List<string> foundRecipes = new List<string>();

        foreach (ExcelRow row in excel.Rows)
        {
            if (row["Timed Shop ID"].HasValue == false)
                continue;
            
            var menuItem = new TimedShopMenu_ItemDefinition(row);

            //The same shop item will exist in the excel document multiple times, but should only exist once in the list
            if (!foundRecipes.Contains(menuItem.LootOrPrefabId))
            {
                // A row whose slot is not 1, 2, 3 or Mystery is dropped, yet its id is still
                // recorded, so later rows with that id are skipped too.
                if(menuItem.Slot == "1")
                    Component_NGUI_TimedShopMenu.Slot1MenuItemDefinitions.Add(menuItem);
                else if (menuItem.Slot == "2")
                    Component_NGUI_TimedShopMenu.Slot2MenuItemDefinitions.Add(menuItem);
                else if (menuItem.Slot == "3")
                    Component_NGUI_TimedShopMenu.Slot3MenuItemDefinitions.Add(menuItem);
                else if (menuItem.Slot == "Mystery")
                    Component_NGUI_TimedShopMenu.SlotMysteryMenuItemDefinitions.Add(menuItem);

                foundRecipes.Add(menuItem.LootOrPrefabId);
            }
        }
    }

    internal bool CanShowInShop()
    {
        // Only applies if Discovery State Filter is enabled
        if (RequireDiscoveryOf == null)
        {
            return true;
        }

		// The item shows once the required object is discovered, or just discovered and
		// unlockable.
		return RequireDiscoveryOf.m_discoveryState == DiscoveryItemStateID.Discovered || 
			RequireDiscoveryOf.m_discoveryState == DiscoveryItemStateID.JustDiscoveredAndUnlockable;
    }
}
