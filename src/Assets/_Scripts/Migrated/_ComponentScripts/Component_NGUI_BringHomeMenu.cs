/*
 * Builds and runs the end-of-level bring-home menu, where the player picks which rewards and board
 * objects to keep. TriggerBringHomeMenu fills the menu grid through AddAllMenuItems and shows the
 * container only if at least one item was added. All the static methods share the NGUI_MenuItems
 * list and the selection counter, and SceneChangeCleanup resets both. After the player chooses,
 * GetSelectedItems, TrackSelectedPurchases and GetSaveDataObject read the items' selection flags
 * to report spending and to build the save data for home.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;
using UnityEngine;

public class Component_NGUI_BringHomeMenu : MonoBehaviour
{
    void Awake()
    {
        var closeComponent = GetComponent<Component_NGUI_CloseWithBackButton>();
        if ( closeComponent != null )
        {
            // Closing the menu with the back button is routed to the same handler method as the
            // done button.
            closeComponent.HideCallback = new Action(Singleton<InLevel_UIEventHandler>.Instance.DoneWithBringHomeMenuClicked);
        }
    }

    void OnDestroy()
    {
        var closeComponent = GetComponent<Component_NGUI_CloseWithBackButton>();
        if ( closeComponent != null )
        {
            // Clears the callback so the close component no longer holds a delegate into the
            // handler once this menu is gone.
            closeComponent.HideCallback = null;
        }
    }

	/// <summary>
	/// The list and counter are static, so they outlive the scene and must be reset here before the
	/// next menu is built.
	/// </summary>
	public static void SceneChangeCleanup()
	{
		s_numSelected = 0;
		
		if ( NGUI_MenuItems.Count > 0 )
		{
			NGUI_MenuItems.Clear();
			NGUI_MenuItems = new List<Component_NGUI_BringHomeMenuItem>();
		}
	}

	/// <summary>
	/// The delta is signed and the label reads selected over total; for example, with 2 selected
	/// out of 5 items the label shows "2/5".
	/// </summary>
	public static void UpdateNumSelected( int delta )
	{
		s_numSelected += delta;
		Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_SelectedObjectCount.text = s_numSelected.ToString()+"/"+NGUI_MenuItems.Count;
	}
    
    /// <summary>
    /// Items are appended to NGUI_MenuItems. If none were added, the menu is never shown.
    /// </summary>
    public static void TriggerBringHomeMenu()
	{
		GameObject container = Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_Container.gameObject;
		AddAllMenuItems();
		if ( NGUI_MenuItems.Count == 0 )
		{
			return;
		}
		
		Component_NGUI_UITransition take = container.GetComponent<Component_NGUI_UITransition>();
		take.Show(false);
        // A delta of zero only refreshes the label with the current total.
        UpdateNumSelected(0);
	}

	public static void HideMenu()
	{
		GameObject container = Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_Container.gameObject;
		Component_NGUI_UITransition take = container.GetComponent<Component_NGUI_UITransition>();
		take.HideWithParams(false);
	}

	/// <summary>
	/// Adds items in a fixed order: victory chest, basic egg, premium reward, free egg chest or
	/// vault, forced objects, free coin, free rewards, nests, then random board objects.
	/// rewardsCount is checked against maxRewards and countOfFreeLoot against maxFreeLoot, but the
	/// victory chest, premium reward, egg chest and forced objects are added without counting
	/// toward either limit.
	/// </summary>
	private static void AddAllMenuItems()
	{
		UIGrid grid = Singleton<InLevel_UIEventHandler>.Instance.BringHomeMenu_Grid;
		LevelData data = Game.Instance.CurrentLevel.Data;

		int rewardsCount = 0;
		int maxRewards = LevelDataManager.GetNumPickAndChooseRewardsAllowed();

		int countOfFreeLoot = 0;
		int maxFreeLoot = data.MaxFreeLoot;
		// A negative limit means free loot is unlimited.
		if ( maxFreeLoot < 0 )
		{
			maxFreeLoot = int.MaxValue;
		}

		// With no allowed rewards, the menu is closed through the level and nothing is added.
		if ( maxRewards < 1 )
		{
			GuiManager.ErrorMessage("Trying to add rewards to Take Home menu, but the level says it has a max of: "+maxRewards+". We shouldn't have gotten here.");
			Game.Instance.CurrentLevel.BringHomeMenuDone();
			return;
		}

		if (VictoryChestManager.FeatureIsActive() && data.HasTimedChests)
		{
			int chestTierIndex = VictoryChestManager.GetCurrentTierIndex();
			bool isChestRare = Globals.Chance(Globals.k_rareEggChance);
			// The tier index picks the chest; a successful rare roll takes it from the big-size
			// list instead of the basic one.
			string chestType = isChestRare ? data.TimedChests_BigSize[chestTierIndex] : data.TimedChests_BasicSize[chestTierIndex];
			AddVictoryChestMenuItem(grid, MatchObjectDefinition.Definitions[chestType]);		}

		
		float chanceOfBasicEgg = MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED ? Globals.k_pickAndChoose_BasicEggIsFreeChance_VictoryChest 
			: Globals.k_pickAndChoose_BasicEggIsFreeChance;
		// With a free-loot limit of 0 the egg can never be free, but it can still be offered at a
		// cost through the second roll below.
		bool basicEggIsFree = Globals.Chance(chanceOfBasicEgg) && maxFreeLoot > 0;
		if (basicEggIsFree || Globals.Chance(Globals.k_pickAndChoose_ChanceOfBasicEggIfNotFree))
		{
			if (Globals.Chance(Globals.k_rareEggChance))
			{
				AddMenuItem(grid, data.RareRewardEgg, basicEggIsFree);		
			}
			else
			{
				AddMenuItem(grid, data.FreeRewardEgg, basicEggIsFree);
			}

			rewardsCount++;
			if( basicEggIsFree )
			{
				countOfFreeLoot++;
			}
		}
		if(data.PremiumReward != null && Globals.Chance(data.PremiumRewardChance))
		{
			AddMenuItem( grid, data.PremiumReward, false );
		}
		
		// add the free egg / vault
		if(Globals.Chance(LevelData.k_chanceOfFreeEggChest))
		{
			// The free egg chest or vault is offered only when the camp's dragon power reaches the
			// chosen egg's minimum. If no chest or vault maps to the egg, nothing is added.
			int camp_power = DrawnObject.GetCampDragonPower();
			MatchObjectDefinition eggDef = Globals.Chance(Globals.k_rareEggChance) ? data.RareRewardEgg : data.FreeRewardEgg;
			if(eggDef != null && camp_power >= eggDef.LEVEL_EGG_Proxy_MinDragonPower)
			{
			
				MatchObjectDefinition freeRewardEggChestOrVaultDef = null;
		
				if( Globals.Chance( LevelData.k_chanceOfFreeEggVaultInsteadOfChest ) )
				{
					freeRewardEggChestOrVaultDef = EggNestChestMap.TryGetVaultDefinition(eggDef.PrefabName);
				}
				else
				{
					freeRewardEggChestOrVaultDef = EggNestChestMap.TryGetChestDefinition(eggDef.PrefabName);
				}
		
				if( freeRewardEggChestOrVaultDef != null )
				{
					AddMenuItem(grid, freeRewardEggChestOrVaultDef, true);
				}
			}
		}
		
		//add monsters
		List<DrawnObject> list = DrawnObject.GetCanBringHomeList();
		List<DrawnObject> forcedList = new List<DrawnObject>();

		// Walks backwards so RemoveAt does not skip elements. Forced objects are taken out of the
		// list so the random pass at the end cannot add them again.
		for(int i=list.Count-1; i>=0; --i)
		{
			if(list[i].Definition.ForceIntoTakeHomeList)
			{
				forcedList.Add(list[i]);
				list.RemoveAt(i);
			}
		}

		foreach(DrawnObject forcedObj in forcedList)
		{
			// A forced object is free exactly when its take-home cost is 0.
			AddMenuItem(grid, forcedObj, (forcedObj.Definition.TakeHomeCost == 0));
		}

		//add free coin
		if ( countOfFreeLoot < maxFreeLoot && rewardsCount < maxRewards )
		{
			if ( data.FreeCoin1 != null )
			{
				AddMenuItem(grid, data.FreeCoin1, true, data.FreeCoin_CountRange.Random());
				rewardsCount++;
                countOfFreeLoot++;
			}
		}

		// add free loot
		List<MatchObjectDefinition> freeLootToAdd = new List<MatchObjectDefinition>();
		if ( rewardsCount < maxRewards && data.ExaltedReward_Nest != null )
		{
			if(Globals.Chance(Globals.k_pickAndChoose_ExaltedNestChance))
			{
				freeLootToAdd.Add(data.ExaltedReward_Nest);
				rewardsCount++;
			}
		}

		if ( rewardsCount < maxRewards && data.EliteReward_Nest != null )
		{
			if ( Globals.Chance(Globals.k_pickAndChoose_EliteNestChance) )
			{
				freeLootToAdd.Add(data.EliteReward_Nest);
				rewardsCount++;
			}
		}

		// The second free reward needs this roll above 1. Both free rewards also need two open
		// slots; for example, with maxRewards 4 and rewardsCount 2, the first is added (2 < 3),
		// then 3 < 3 fails and the second is skipped.
		int numFreeRewardsAddCount = Globals.RandomInt(1, 2);
		if ( countOfFreeLoot < maxFreeLoot && rewardsCount < maxRewards - 1 && numFreeRewardsAddCount > 0 && data.FreeReward_Chance1 != null )
		{
			int itemCount = LevelData.k_countRangePerNormalFreeItem.Random();
            // A count of 3 or more is cut to 2 on half of the coin flips.
            if (itemCount >= 3 && Globals.CoinFlip())
                itemCount = 2;
			AddMenuItem(grid, data.FreeReward_Chance1, true, itemCount);
			rewardsCount++;
            countOfFreeLoot++;
		}

        if ( countOfFreeLoot < maxFreeLoot && rewardsCount < maxRewards - 1 && numFreeRewardsAddCount > 1 && data.FreeReward_Chance2 != null )
		{
            int itemCount = LevelData.k_countRangePerNormalFreeItem.Random();
            if (itemCount >= 3 && Globals.CoinFlip())
                itemCount = 2;
			AddMenuItem(grid, data.FreeReward_Chance2, true, itemCount);
			rewardsCount++;
            countOfFreeLoot++;
		}

		//force add
		foreach(MatchObjectDefinition freeLoot in freeLootToAdd)
		{
			AddMenuItem(grid, freeLoot, false);
		}
            
        // Runs before the early returns below, so it happens whether or not more loot is added.
        GoalManager.InitActiveGoalsWithSaveFileData("Level_Home");
            
        if ( rewardsCount >= maxRewards ) return; // no more rewards to add

        if( data.CreationLootDisabled ) // custom levels are not suppose to give off these rewards.
        {
            return;
        }
            
        // add other loot
		List<DrawnObject> monstersToAdd = new List<DrawnObject>();
		DrawnObject monsterToAdd = null;
		
		// Randomly drops objects until the list size equals the slots left; for example, with
		// maxRewards 5, rewardsCount 2 and 6 objects, 3 are dropped. One random monster from the
		// dropped ones is then added back, on top of the remaining 3.
		while(list.Count > (maxRewards - rewardsCount))
		{
			monsterToAdd = Globals.RemoveRandomElement<DrawnObject>(list);
			if(monsterToAdd.IsAMonster)
				monstersToAdd.Add(monsterToAdd);
		}
		
		if(monstersToAdd.Count > 0)
			AddMenuItem(grid, Globals.RandomElement<DrawnObject>(monstersToAdd), false);
		
		foreach(DrawnObject obj in list)
			AddMenuItem(grid, obj, false);
	}

	/// <summary>
	/// All three add methods create the same prefab as a child of the grid, fill it in and register
	/// it in NGUI_MenuItems. This overload also carries a stack count.
	/// </summary>
	private static void AddMenuItem( UIGrid grid, MatchObjectDefinition def, bool isFreeItem, int count = 1 )
	{
		GameObject go = NGUITools.AddChild(
			grid.gameObject, 
			PrefabDB.GetPrefab("NGUI_BringHomeMenu_Scroll_Item"));

		Component_NGUI_BringHomeMenuItem item = go.GetComponent<Component_NGUI_BringHomeMenuItem>();
		item.SetInfo( def, isFreeItem, count );
		NGUI_MenuItems.Add(item);
	}

	private static void AddMenuItem( UIGrid grid, DrawnObject obj, bool isFreeItem )
    {
        GameObject go = NGUITools.AddChild(
			grid.gameObject, 
			PrefabDB.GetPrefab("NGUI_BringHomeMenu_Scroll_Item"));

        Component_NGUI_BringHomeMenuItem item = go.GetComponent<Component_NGUI_BringHomeMenuItem>();
        item.SetInfo( obj, isFreeItem );
        NGUI_MenuItems.Add(item);
    }

	/// <summary>
	/// Victory chests are always offered as paid with a count of 1, and are flagged so saving and
	/// tracking treat them separately.
	/// </summary>
	private static void AddVictoryChestMenuItem(UIGrid grid, MatchObjectDefinition def)
	{
		GameObject go = NGUITools.AddChild(
			grid.gameObject, 
			PrefabDB.GetPrefab("NGUI_BringHomeMenu_Scroll_Item"));

		Component_NGUI_BringHomeMenuItem item = go.GetComponent<Component_NGUI_BringHomeMenuItem>();
		item.SetInfo( def, false, 1 );
		item.m_isVictoryChest = true;
		NGUI_MenuItems.Add(item);
	}

	public static void UpdateAffordabilityOfAllItems()
	{
		foreach ( var item in NGUI_MenuItems )
		{
			item.UpdateAffordability();
		}
	}

	/// <summary>
	/// Returns a new list in menu order on each call.
	/// </summary>
	public static List<Component_NGUI_BringHomeMenuItem> GetSelectedItems()
	{
		List<Component_NGUI_BringHomeMenuItem> selectedItems = new List<Component_NGUI_BringHomeMenuItem>();
		foreach (Component_NGUI_BringHomeMenuItem item in NGUI_MenuItems)
		{
			if (item.m_selected)
			{
				selectedItems.Add( item );
			}
		}
		return selectedItems;
	}

	public static void TrackSelectedPurchases()
	{
		int totalGemSpentOnLevel = 0;
		foreach ( Component_NGUI_BringHomeMenuItem item in NGUI_MenuItems )
		{
			// Gem spending is reported only for items that are selected, not free and have a
			// positive cost. The level-reward event below is sent for every item, selected or not.
			if ( item.m_selected && !item.m_free && item.m_drawnObjectDef.TakeHomeCost > 0 )
			{
				Track.SpendGems( Game.Instance.CurrentLevel.Data.LevelID, item.m_drawnObjectDef.TakeHomeCost, ( "Take Home: " + Track.GetDrawnObjDisplayName( item.m_drawnObjectDef ) ) );
				totalGemSpentOnLevel += item.m_drawnObjectDef.TakeHomeCost;
				GGAnalyticsHelper.SendEconSpendEvent( CurrencyID.Premium, EnumEconSpendType.LEVEL_REWARD, Game.Instance.CurrentLevel.Data.LevelID, item.m_drawnObjectDef, -1, item.m_drawnObjectDef.TakeHomeCost);
				
				if(item.m_isVictoryChest)
				{
					GGAnalyticsHelper.SendRewardChestEvent("victory", "purchased", item.m_drawnObjectDef.PrefabName, VictoryChestManager.NumberOfOccupiedSlots(), -1);
				}
			}
			GGAnalyticsHelper.SendLevelRewardEvent( Game.Instance.CurrentLevel.Data.LevelID,item.m_drawnObjectDef,-1,item.m_selected,CurrencyID.Premium, (!item.m_free)? item.m_drawnObjectDef.TakeHomeCost : 0);
		}
	}

	public static SaveData_BringHome GetSaveDataObject()
	{
		var selectedItems = GetSelectedItems();
		selectedItems.RemoveAll( item => item.m_isVictoryChest && VictoryChestManager.AddChest( item.m_drawnObjectDef.PrefabName ) ); // a chosen victory chest goes into the chest room while it has a free slot
		// Returns null when nothing is selected, or when every selected item was a chest the chest
		// room accepted.
		if ( selectedItems == null || selectedItems.Count == 0 )
			return null;
		
		var data = new SaveData_BringHome();
		// New entries are appended to any bring-home data already saved rather than replacing it.
		var currentBringHomeData = GGSaveLoad.LoadBringHomeData();
		if ( currentBringHomeData != null && currentBringHomeData.m_drawnObjectsData != null )
		{
			data.m_drawnObjectsData = currentBringHomeData.m_drawnObjectsData;
		}
		else
		{
			data.m_drawnObjectsData = new List<SaveData_DrawnObject>();
		}
		foreach ( var item in selectedItems )
		{
			// Items backed by a live board object save that object. Definition-only items save
			// m_count fresh objects, so a free coin stack of 3 yields three entries, each marked
			// as having its tap cost paid.
			if ( item.m_drawnObjectInstance != null )
			{
				SaveLoad.ProcessRewardObjectForSave(item.m_drawnObjectInstance);
				data.m_drawnObjectsData.Add(item.m_drawnObjectInstance.GetSaveDataObject());
			}
			else
			{
				for ( int i = 0; i < item.m_count; i++ )
				{
					var saveData_drawnObject = DrawnObject.Create_SaveData(item.m_drawnObjectDef);
					saveData_drawnObject.m_onTapCostPaid = true;
					data.m_drawnObjectsData.Add(saveData_drawnObject);
				}
			}
		}
		return data;
	}

    /// <summary>
    /// Filled only by the add methods above and emptied only by SceneChangeCleanup.
    /// </summary>
    public static List<Component_NGUI_BringHomeMenuItem> NGUI_MenuItems = new List<Component_NGUI_BringHomeMenuItem>();

	private static int s_numSelected = 0;
}
