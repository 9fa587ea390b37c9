/*
 * Runs the timed shop: four slots, three regular plus a mystery slot, each filled by a weighted
 * random pick from that slot's definition list. GenerateItemsForSmartTimedShop picks new items and
 * saves them as SmartTimedShopEntries, while LoadItemsForSmartTimedShopFromSave rebuilds
 * smartTimedShopIds from those entries; the code reads both lists by the same slot index. The
 * mystery slot, index 3, becomes purchasable only once the first three entries reach their sale
 * limits, and until then a mystery panel is shown in its place. Menu rows are built when the list
 * is empty and updated on later openings, and SceneChangeCleanup drops them.
 */
using BrataRen.MergeDragons;
using System;
using System.Collections.Generic;

using UnityEngine;
using BrataRen.MergeDragons.Saving;

public class Component_NGUI_TimedShopMenu
{
	/// <summary>
	/// Candidate definitions for each slot, read by GetRandomlyChosenItem and LoadItemFromSave.
	/// </summary>
	public static List<TimedShopMenu_ItemDefinition> Slot1MenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
	public static List<TimedShopMenu_ItemDefinition> Slot2MenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
	public static List<TimedShopMenu_ItemDefinition> Slot3MenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
	public static List<TimedShopMenu_ItemDefinition> SlotMysteryMenuItemDefinitions = new List<TimedShopMenu_ItemDefinition>();
	
	/// <summary>
	/// Rows currently in the grid; an empty list makes TriggerTimedShopMenu build the rows again.
	/// </summary>
	public static List<Component_NGUI_TimedShopMenu_Scroll_Item> NGUI_MenuItems = new List<Component_NGUI_TimedShopMenu_Scroll_Item>();

	public static Component_NGUI_TimedShopMenu_Mystery_Item NGUI_MysteryItemUnlockPanel = null; 
	
	/// <summary>
	/// The chosen definition for each slot, in slot order; index 3 is the mystery item.
	/// </summary>
	public static List<TimedShopMenu_ItemDefinition> smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();
	/// <summary>
	/// Number of current offers the player can buy now, shown on the shop button.
	/// </summary>
	public static int TimedShopCount = 0;
	/// <summary>
	/// 1 while the newly generated items have not been marked as seen, otherwise 0.
	/// </summary>
	public static int TimedShopNewItemCount = 0;

	/// <summary>
	/// Drops the row references after a scene change, so the next TriggerTimedShopMenu builds new
	/// rows.
	/// </summary>
	public static void SceneChangeCleanup()
	{
		if(NGUI_MenuItems.Count > 0)
		{
			NGUI_MenuItems.Clear();
			NGUI_MenuItems = new List<Component_NGUI_TimedShopMenu_Scroll_Item>();
			NGUI_MysteryItemUnlockPanel = null;
		}
	}

	/// <summary>
	/// Counts the offers that are affordable in premium currency and not sold out, then refreshes
	/// the shop button. Example: slots 1 and 3 affordable with stock left, slot 2 sold out and the
	/// mystery item locked gives 2.
	/// </summary>
	public static void RefreshCountButtonAndPips()
	{
		if (!Game.InAHomeArea)
		{
			return;
		}
		int timedShopCount = 0;
		for(int i = 0; i < smartTimedShopIds.Count; i++)
		{
			// start by assuming we will count this item in our total
			bool addThisItemToTheCount = true;
			// unless it is the mystery item, in which case we can't count it
			// until all previous shop items have been purchased
			if (i == 3 && !IsMysteryItemUnlocked())
			{
				continue;
			}
			
			TimedShopMenu_ItemDefinition smartItem = smartTimedShopIds[i];
				
			// if the player can't afford the item, it is not counted
			if (!Currencies.CanAfford(CurrencyID.Premium, smartItem.GetCurrentCost()))
			{
				addThisItemToTheCount = false;
			}

			// if the item has no save data or the player has already purchased it the max # of times, it is not counted
			SaveData_TimedShopEntry saveData = ShopSaveManager.GetSaveDataForTimedShopDefinition(smartItem);
			if (saveData == null || saveData.m_timesPurchased >= saveData.m_saleLimit)
			{
				addThisItemToTheCount = false;
			}

			// if the item can be bought, counts it towards our total count
			if (addThisItemToTheCount)
			{
				timedShopCount++;
			}
		}

		TimedShopCount = timedShopCount;
		// Taken from a persisted flag that GenerateItemsForSmartTimedShop resets to false.
		TimedShopNewItemCount = BrataRen.MergeDragons.LorraVex.GetDB().GetBool("have_new_timed_shop_items_been_seen", false) ? 0 : 1;

		InLevel_UIEventHandler.Instance.RefreshUberShop();
	}
	
	public static void MenuButtonPressed()
	{
		TriggerTimedShopMenu();
	}

	/// <summary>
	/// Builds the rows on first open or after SceneChangeCleanup, refreshes them otherwise, then
	/// plays the show transition.
	/// </summary>
	public static void TriggerTimedShopMenu()
	{
		GameObject menu_Container = InLevel_UIEventHandler.Instance.TimedShopMenu_Container.gameObject;
		
		if (NGUI_MenuItems.Count == 0)
		{
			AddAllMenuItems();
		}
		else
		{
			UpdateAllMenuItems();
		}

		Component_NGUI_UITransition menu_UITransition = menu_Container.GetComponent<Component_NGUI_UITransition>();
		menu_UITransition.Show();
	}
	
	public static void HideTimedShopMenu()
	{
		GameObject menu_Container = InLevel_UIEventHandler.Instance.TimedShopMenu_Container.gameObject;
		
		Component_NGUI_UITransition menu_UITransition = menu_Container.GetComponent<Component_NGUI_UITransition>();
		menu_UITransition.Hide();
	}
	
	/// <summary>
	/// Rows are added only in a home area, but the mystery panel is added whenever the mystery item
	/// is still locked.
	/// </summary>
	private static void AddAllMenuItems()
	{
		if (Game.Instance.CurrentLevel.Data.IsAHomeArea) {
			for(int i = 0; i < smartTimedShopIds.Count; i++)
			{
				TimedShopMenu_ItemDefinition smartItem = smartTimedShopIds[i];
				
				bool isMysteryItem = i == 3;
				
				// only add the mystery item once the other items are sold out
				if (isMysteryItem && !IsMysteryItemUnlocked())
				{
					continue;
				}

				// The mystery item is shown as locked until it has been bought once; this reads
				// the save entry at the same index as the definition.
				bool showAsLocked = isMysteryItem && ShopSaveManager.SmartTimedShopEntries[i].m_timesPurchased == 0;
				
				AddItem(smartItem, showAsLocked);
			}
		}
		
		if (!IsMysteryItemUnlocked())
		{
			AddMysteryPanel();
		}
	}
	
	/// <summary>
	/// Creates a row under the grid, binds it to the definition and registers it for later updates.
	/// </summary>
	private static void AddItem(TimedShopMenu_ItemDefinition def, bool isItemLocked) {
		UIGrid menu_Grid = InLevel_UIEventHandler.Instance.TimedShopMenu_Grid;

		Component_NGUI_TimedShopMenu_Scroll_Item item = null;
		GameObject new_itemObj = null;
		
		new_itemObj = NGUITools.AddChild(menu_Grid.gameObject, PrefabDB.GetPrefab("NGUI_TimedShopMenu_Scroll_Item"));
		item = new_itemObj.GetComponent<Component_NGUI_TimedShopMenu_Scroll_Item>();
		item.SetInfo(def, isItemLocked);
		
		NGUI_MenuItems.Add(item);
	}

	private static void AddMysteryPanel()
	{
		UIGrid menu_Grid = InLevel_UIEventHandler.Instance.TimedShopMenu_Grid;
		
		GameObject new_itemObj = null;
		
		new_itemObj = NGUITools.AddChild(menu_Grid.gameObject, PrefabDB.GetPrefab("NGUI_TimedShopMenu_Mystery_Item"));
		NGUI_MysteryItemUnlockPanel = new_itemObj.GetComponent<Component_NGUI_TimedShopMenu_Mystery_Item>();
		NGUI_MysteryItemUnlockPanel.RefreshTicks();
	}

	/// <summary>
	/// Replaces both lists and fills slots 1 to 4 in order, so save entries and smartTimedShopIds
	/// line up by index. It then saves and marks the new items as unseen.
	/// </summary>
	public static void GenerateItemsForSmartTimedShop()
	{
		ShopSaveManager.SmartTimedShopEntries = new List<SaveData_TimedShopEntry>();
		smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();

		AddEntryForSlot(1);
		AddEntryForSlot(2);
		AddEntryForSlot(3);
		AddEntryForSlot(4);
		
		RefreshCountButtonAndPips();
		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
		BrataRen.MergeDragons.LorraVex.GetDB().SetBool("have_new_timed_shop_items_been_seen", false, true);
	}

	/// <summary>
	/// True only when at least three entries exist and each of the first three has been bought up
	/// to its sale limit. Example: limits 2, 1, 3 with purchases 2, 1, 2 leave it locked.
	/// </summary>
	private static bool IsMysteryItemUnlocked()
	{
		if (ShopSaveManager.SmartTimedShopEntries.Count < 3)
		{
			return false;
		}
		
		for (int i = 0; i < 3; i++)
		{
			SaveData_TimedShopEntry shopItemLimit = ShopSaveManager.SmartTimedShopEntries[i];
			if (shopItemLimit.m_timesPurchased < shopItemLimit.m_saleLimit)
			{
				return false;
			}
		}
		
		return true;
	}

	/// <summary>
	/// Rolls a sale limit from the item's range and stores it on the definition object itself and
	/// in a new save entry with zero purchases.
	/// </summary>
	private static void AddEntryForSlot(int slotNumber)
	{
		TimedShopMenu_ItemDefinition randomlyChosenItem = GetRandomlyChosenItem(slotNumber);
		randomlyChosenItem.SaleLimit = randomlyChosenItem.SaleLimitRange.Random();

		smartTimedShopIds.Add(randomlyChosenItem);
		
		SaveData_TimedShopEntry shopItem = new SaveData_TimedShopEntry();
		shopItem.m_timedShopId = randomlyChosenItem.TimedShopId;
		shopItem.m_prefabId = randomlyChosenItem.ObjectDef.PrefabName;
		shopItem.m_saleLimit = randomlyChosenItem.SaleLimit;
		shopItem.m_timesPurchased = 0;
		ShopSaveManager.SmartTimedShopEntries.Add(shopItem);
	}

	/// <summary>
	/// With no saved entries, a new set is generated. Otherwise each saved entry is matched to its
	/// slot's definitions by TimedShopId, and the mystery slot is loaded only if a fourth entry
	/// exists.
	/// </summary>
	public static void LoadItemsForSmartTimedShopFromSave()
	{
		smartTimedShopIds = new List<TimedShopMenu_ItemDefinition>();
		if (ShopSaveManager.SmartTimedShopEntries.Count <= 0)
		{
			GenerateItemsForSmartTimedShop();
		}
		else
		{
			LoadItemFromSave(0, Slot1MenuItemDefinitions);
			LoadItemFromSave(1, Slot2MenuItemDefinitions);
			LoadItemFromSave(2, Slot3MenuItemDefinitions);
			if (ShopSaveManager.SmartTimedShopEntries.Count >= 4)
			{
				LoadItemFromSave(3, SlotMysteryMenuItemDefinitions);
			}
		}
		
		RefreshCountButtonAndPips();
	}

	/// <summary>
	/// Copies the saved object, prefab and sale limit back onto each definition with a matching id,
	/// which restores items whose object was rolled from loot when they were generated.
	/// </summary>
	private static void LoadItemFromSave(int index, List<TimedShopMenu_ItemDefinition> definitions)
	{
		SaveData_TimedShopEntry entry = ShopSaveManager.SmartTimedShopEntries[index];

		foreach (TimedShopMenu_ItemDefinition def in definitions)
		{
			if (def.TimedShopId == entry.m_timedShopId)
			{
				def.ObjectDef = MatchObjectDefinition.Definitions[entry.m_prefabId];
				def.PrefabId = entry.m_prefabId;
				def.SaleLimit = entry.m_saleLimit;
				def.PrefabName = def.ObjectDef.PrefabName;
				smartTimedShopIds.Add(def);
			}
		}
	}

	/// <summary>
	/// Weighted pick among the slot's eligible definitions; any slot number outside 1 to 4 uses the
	/// slot 1 list. Example: weights 1, 3 and 6 total 10; a roll of 3.5 passes the running sums 1
	/// and 4 and stops at the second, since 4 &gt; 3.5.
	/// </summary>
	private static TimedShopMenu_ItemDefinition GetRandomlyChosenItem(int slotNumber)
	{
		List<TimedShopMenu_ItemDefinition> filteredList = new List<TimedShopMenu_ItemDefinition>();
		
		List<TimedShopMenu_ItemDefinition> originalList;
		TimedShopMenu_ItemDefinition result = null;
		float totalWeight = 0;

		switch(slotNumber)
		{
			case 1:
				originalList = Slot1MenuItemDefinitions;
				break;
			case 2:
				originalList = Slot2MenuItemDefinitions;
				break;
			case 3:
				originalList = Slot3MenuItemDefinitions;
				break;
			case 4:
				originalList = SlotMysteryMenuItemDefinitions;
				break;
			default:
				originalList = Slot1MenuItemDefinitions;
				break;
		}
		
		foreach (TimedShopMenu_ItemDefinition definition in originalList)
		{
			// Items gated on discovery become eligible once their object is in any state other
			// than Undiscovered.
			if (definition.RequireDiscoveryOf == null || definition.RequireDiscoveryOf.m_discoveryState != DiscoveryItemStateID.Undiscovered)
			{
				totalWeight += definition.Weight;
				filteredList.Add(definition);
			}
		}

		float randomValue = UnityEngine.Random.Range(0f, totalWeight);
		totalWeight = 0;

		foreach (TimedShopMenu_ItemDefinition definition in filteredList)
		{
			totalWeight += definition.Weight;
			if (totalWeight > randomValue)
			{
				result = definition;
				break;
			}
		}

		// For a loot-based entry, the object is a uniformly random pick from the loot table's full
		// list, and it overwrites ObjectDef on the definition in the slot list.
		if (result.LootId != null)
		{
			LootTable loot = Globals.TryGetLoot(result.LootId);
			List<string> allLoots = loot.GetAllLoots();

			string lootId = allLoots[UnityEngine.Random.Range(0, allLoots.Count)];
			result.ObjectDef = MatchObjectDefinition.Definitions[lootId];
		}

		result.PrefabName = result.ObjectDef.PrefabName;

		return result;
	}

	/// <summary>
	/// Refreshes each row and the mystery panel. Once the mystery item unlocks, the panel is
	/// destroyed and replaced by a slot 4 row shown as locked, and the grid is enabled again.
	/// </summary>
	public static void UpdateAllMenuItems()
	{
		foreach (Component_NGUI_TimedShopMenu_Scroll_Item item in NGUI_MenuItems)
		{
			item.UpdateInfo();
		}

		if (NGUI_MysteryItemUnlockPanel != null)
		{
			NGUI_MysteryItemUnlockPanel.RefreshTicks();
		}
		
		if (IsMysteryItemUnlocked() && NGUI_MysteryItemUnlockPanel != null)
		{
			UnityEngine.Object.Destroy(NGUI_MysteryItemUnlockPanel.gameObject);
			if (smartTimedShopIds.Count > 3)
				AddItem(smartTimedShopIds[3], true);
			InLevel_UIEventHandler.Instance.TimedShopMenu_Grid.enabled = true;
		}
	}
}
