/*
 * Holds the player's shop purchase history in static lists, a set and flags shared by all callers.
 * Purchases are recorded through the add methods and checked through the query methods.
 * GetSaveDataObject packs everything into a SaveData_Shop, and InitFromSaveData unpacks it on
 * load. Most lists are passed by reference in both directions, not copied; event timed offers live
 * in a HashSet in memory but are stored as a List.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.Saving;

public class ShopSaveManager : MonoBehaviour
{
	public static List<string> PlayerActivatedUnlocks = new List<string>();
	public static List<string> HardCoinIDsPurchased = new List<string>();
	public static bool DidPurchasePremiumLand = false;
	public static bool DidPurchasePremiumLand2 = false;
	public static bool DidPurchasePremiumLand3 = false;
	public static bool DidPurchaseStarterPack = false;
	/// <summary>
	/// A HashSet, so repeat ids are ignored without a check and lookups skip a linear scan.
	/// </summary>
	public static HashSet<string> EventTimedOffersPurchased = new HashSet<string>();
	public static List<string> PurchasedTimedBundleChests = new List<string>();
	public static List<string> PurchasedProgressionDupes = new List<string>();
	public static List<SaveData_TimedShopEntry> SmartTimedShopEntries = new List<SaveData_TimedShopEntry>();
	public static List<SaveData_ShopLimitedItem> ShopLimitedItems = new List<SaveData_ShopLimitedItem>();

	// Special one-time unlocks the player has made (such as Land of Sylvaro: Waterfall Glen) that are recorded in the shop menu to prevent the player from renewing them.

	// Returns true if the player ever purchased an unlock with the same ID, otherwise false.
	public static bool DidPlayerActivateUnlock(string shopItemSaveID)
	{
		return PlayerActivatedUnlocks.Contains(shopItemSaveID);
	}

	public static void NewUnlockActivated(string shopItemSaveID)
	{
		// A repeat unlock is reported as an error and not added again.
		if (PlayerActivatedUnlocks.Contains(shopItemSaveID))
		{
			GuiManager.ErrorMessage("ShopSaveManager already contains " + shopItemSaveID + " in its PlayerAcivatedUnlocks list, but you're trying to add it again.");
			return;
		}

		PlayerActivatedUnlocks.Add(shopItemSaveID);
	}

	// Hard Coin purchases are entered here once fulfilled to ensure the player gets the boost to all future adjacent Hard Coin packs...

	public static void HardCoinPurchaseMade(PremiumCurrencyPackDefinition def)
	{
		// Guarded add keeps each SaveID once; buying the same pack again changes nothing here.
		if (!HardCoinIDsPurchased.Contains(def.SaveID))
		{
			HardCoinIDsPurchased.Add(def.SaveID);
		}
	}

	public static bool HardCoinEverPurchased(PremiumCurrencyPackDefinition def)
	{
		return HardCoinIDsPurchased.Contains(def.SaveID);
	}

	public static void Debug_ResetOneTimePurchases()
	{
		if(HardCoinIDsPurchased != null)
			HardCoinIDsPurchased.Clear();
	}

	public static void Debug_ResetShopUnlocks()
	{
		if(PlayerActivatedUnlocks != null)
			PlayerActivatedUnlocks.Clear();
	}

	public static void Debug_ResetTimedShopEntries()
	{
		if(SmartTimedShopEntries != null)
			SmartTimedShopEntries.Clear();
	}

	public static void EventTimedOfferPurchased(string id)
	{
		EventTimedOffersPurchased.Add(id);
	}

	public static bool DidPurchaseEventTimedOffer(string id)
	{
		return EventTimedOffersPurchased.Contains(id);
	}

	public static void PurchasedTimedBundleChest(string timedBundleChestId)
	{
		if (!PurchasedTimedBundleChests.Contains(timedBundleChestId))
		{
			PurchasedTimedBundleChests.Add(timedBundleChestId);
		}
	}

	public static bool HasPurchasedTimedBundleChest(string timedBundleChestId)
	{
		return PurchasedTimedBundleChests.Contains(timedBundleChestId);
	}

	public static void PurchasedProgressionDupe(string progressionDupeId)
	{
		if (!PurchasedProgressionDupes.Contains(progressionDupeId))
		{
			PurchasedProgressionDupes.Add(progressionDupeId);
		}
	}

	public static bool HasPurchasedProgressionDupe(string progressionDupeId)
	{
		return PurchasedProgressionDupes.Contains(progressionDupeId);
	}

	public static void RemovePurchasedProgressionDupe(string progressionDupeId)
	{
		// Removes one occurrence; an absent id leaves the list unchanged.
		if(PurchasedProgressionDupes.Contains(progressionDupeId))
			PurchasedProgressionDupes.Remove(progressionDupeId);
	}

	public static void PurchaseSmartTimedShopItem(TimedShopMenu_ItemDefinition definition)
	{
		var entry = GetSaveDataForTimedShopDefinition(definition);

		// A definition with no matching entry is not counted, yet the player data is still saved.
		if(entry != null)
        {
			entry.m_timesPurchased++;
        }

		GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());
	}

	public static SaveData_TimedShopEntry GetSaveDataForTimedShopDefinition(TimedShopMenu_ItemDefinition definition)
	{
		// Linear search by TimedShopId that returns the first match, or null if none.
		return SmartTimedShopEntries.Where(x => x.m_timedShopId == definition.TimedShopId).FirstOrDefault();
	}

	public static SaveData_Shop GetSaveDataObject()
	{
		SaveData_Shop data = new SaveData_Shop();

		// The list objects are handed over by reference, so later changes to them also show up in
		// the returned record.
		data.UnlocksActivatedByPlayer = PlayerActivatedUnlocks;
		data.HardCoinIDsPurchased = HardCoinIDsPurchased;
		data.m_dailyPass = DailyPass.GetSaveDataObject();
		data.DidPurchasePremiumLand = DidPurchasePremiumLand;
		data.DidPurchaseStarterPack = DidPurchaseStarterPack;
		// Copied into a new List because the save field is a list while memory uses a HashSet.
		data.EventTimedOffersPurchased = new List<string>(EventTimedOffersPurchased);
		data.PurchasedTimedBundleChests = PurchasedTimedBundleChests;
		data.PurchasedProgressionDupes = PurchasedProgressionDupes;
		data.SmartTimedShopEntries = SmartTimedShopEntries;
		data.DidPurchasePremiumLand2 = DidPurchasePremiumLand2;
		data.DidPurchasePremiumLand3 = DidPurchasePremiumLand3;
		data.ShopLimitedItems = ShopLimitedItems;

		return data;

	}

	public static void InitFromSaveData(SaveData_Shop data)
	{
		// Replaces the in-memory lists with the save's own list objects rather than merging.
		PlayerActivatedUnlocks = data.UnlocksActivatedByPlayer;
		HardCoinIDsPurchased = data.HardCoinIDsPurchased;
		// The premium land flags are ORed with their current value, so a load never turns a true
		// flag false; the starter pack flag is overwritten instead.
		DidPurchasePremiumLand = DidPurchasePremiumLand || data.DidPurchasePremiumLand;
		DidPurchaseStarterPack = data.DidPurchaseStarterPack;
		// Duplicate ids in the saved list collapse into one; a null list makes the HashSet
		// constructor throw ArgumentNullException.
		EventTimedOffersPurchased = new HashSet<string>(data.EventTimedOffersPurchased);
		PurchasedTimedBundleChests = data.PurchasedTimedBundleChests;
		PurchasedProgressionDupes = data.PurchasedProgressionDupes;
		SmartTimedShopEntries = data.SmartTimedShopEntries;
		DidPurchasePremiumLand2 = DidPurchasePremiumLand2 || data.DidPurchasePremiumLand2;
		DidPurchasePremiumLand3 = DidPurchasePremiumLand3 || data.DidPurchasePremiumLand3;
		ShopLimitedItems = data.ShopLimitedItems;

        // Daily pass state is restored only when the save has it; otherwise the current daily pass
        // is left as is.
        if (data.m_dailyPass != null)
		{
			DailyPass.InitFromSaveData(data.m_dailyPass);
		}
	}
}
