/*
 * Runs one-shot debug actions as static methods that reach straight into game managers, singletons
 * and save services. Most methods first check the game state, such as being in a level or home
 * area, having a current level, or having the world map loaded, and return or log a message when
 * the check fails. The spawn commands share one path: an exact definition ID spawns directly, and
 * anything else falls back to a substring match over every definition. The class keeps a small
 * amount of static state: public test flags, cached confirmation delegates, and a cache that lets
 * definitions be removed and later restored.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine;

using BrataRen.MergeDragons.UI;

using GDaily  = BrataRen.MergeDragons.GGDailyChestsManager;
using GServ2  = BrataRen.MergeDragons.LorraVex;
using G2      = BrataRen.MergeDragons.GGSaveLoad;

using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;

/// <summary>
/// Contains methods that can be called at a console or commandline to
/// simulate certain events or controls.
/// </summary>
public class ConsoleCommands
{
	//  Public members --------------------------

	public static bool TEST_SimulateAndroidBackButtonPress;
	/// <summary>
	/// Test flag flipped by ToggleChallengesTestMode; this class only toggles it and never reads
	/// it.
	/// </summary>
	public static bool TEST_CHALLENGES_MODE_ENABLED      = false;
	/// <summary>
	/// Test flag flipped by ToggleAlwaysProgressionDupe; like the flag above, nothing in this class
	/// reads it.
	/// </summary>
	public static bool TEST_ALWAYS_PROGRESSION_DUPE      = false;

	//  Public methods -----------------------------------------------

	public static void RewardBringHome( string objId )
	{
		// Stores the ID in the saved bring-home rewards without checking that a definition for it
		// exists.
		SaveLoad.AddItemToSavedBringHomeRewards( objId );
    }

	public static void SpawnInBubble( string objId )
	{
		MatchObjectDefinition def;
		// The definition is looked up only to reject unknown IDs; the spawn below works from the
		// ID string.
		if ( !MatchObjectDefinition.Definitions.TryGetValue( objId, out def ) )
		{
			Debug.LogError( string.Format( "[CHEAT] {0} definition does not exist", objId ) );
			return;
		}

		// Creates the object inside a loot orb, then drops it onto a free meta cell.
		DrawnObject clone = LootOrb.Create( objId );
		Globals.SwoopDropToFreeMetaCell( clone );
    }

	public static void DiscoverObj( string objId )
	{
		MatchObjectDefinition def;
		if ( !MatchObjectDefinition.Definitions.TryGetValue( objId, out def ) )
		{
			Debug.LogError( string.Format( "[CHEAT] {0} definition does not exist", objId ) );
			return;
		}

		// Marks the definition as just discovered, adds it to the new-discovery list, then
		// refreshes HUD button visibility so the new entry can show.
		def.m_discoveryState = DiscoveryItemStateID.JustDiscoveredAndUnlockable;
		Menu_ItemsDiscovered.AddToNewDiscoveryList( def );
		Singleton<HUDButtonSpotManager>.Instance.UpdateButtonVisibility();
    }

	public static void ShowDiscoveryPopupForObj( string objId )
	{
		MatchObjectDefinition def;
		if( !MatchObjectDefinition.Definitions.TryGetValue( objId, out def ) )
		{
			Debug.LogError( string.Format( "[CHEAT] {0} definition does not exist", objId ) );
			return;
		}

		// Tapping outside the popup is turned off, so the popup has to be closed through its own
		// controls.
		PopupManager.Show( new DiscoveryMenuDefinition( def, DiscoveryMenuTypeID.Discovery ).SetExternalTapClose( false ), PopupAdditionMode.STACK );
	}

	public static void RemoveMatchObjectData( string name )
	{
		if ( MatchObjectDefinition.Definitions.TryGetValue( name, out MatchObjectDefinition itemDef ) )
		{
			// Caches the definition before removing it so ReAddMatchObjectData can restore it. If
			// the name is already cached, the first cached definition is kept. Names that are not
			// present do nothing.
			if ( !dataCache.ContainsKey( name ) ) dataCache.Add( name, itemDef );
			MatchObjectDefinition.Definitions.Remove( name );
		}
	}

	public static void ReAddMatchObjectData( string name )
	{
		// Restores only names cached by RemoveMatchObjectData and only when the name is absent, so
		// calling twice never adds a duplicate key. The cache entry is kept after restoring.
		if ( !dataCache.TryGetValue( name, out MatchObjectDefinition itemDef ) ) return;
		if ( !MatchObjectDefinition.Definitions.ContainsKey( name ) ) MatchObjectDefinition.Definitions.Add( name, itemDef );
	}

	public static void RemoveDreamflowerData()
	{
		// Pairs with ReAddDreamflowerData, which must run afterwards to bring the definition back.
		RemoveMatchObjectData( "Dreamflower_1" );
	}

	public static void ReAddDreamflowerData()
	{
		ReAddMatchObjectData( "Dreamflower_1" );
	}

	/// <summary>
	/// Confirmation callback for SpawnAllObjects, created on first use and reused by later popups.
	/// </summary>
	private static Action cmr;
	public static void SpawnAllObjects()
	{
		// Outside a level or the home area the command does nothing and shows no popup.
		if ( !Game.InLevelOrHome ) return;

		string title = "Spawn All?";
		string text = "Do you really want to spawn ALL OBJECTS?";
		string label = "Do it!";
		bool destructive = true;
		if ( cmr == null ) cmr = SpawnAllObjects_Confirmed;
		// The spawn happens only in the confirm callback, after the player accepts the stacked
		// two-button popup.
		BrataRen.MergeDragons.UI.PopupManager.Show( ModalGeneric2ButtonDefinition.Presets.Simple2Button( title, text, label, destructive, cmr ),
			PopupAdditionMode.STACK );
	}

	private static void SpawnAllObjects_Confirmed()
	{
		foreach ( string toSpawn in MatchObjectDefinition.Definitions.Keys )
		{
			MatchObjectDefinition def = MatchObjectDefinition.Definitions[toSpawn];
			// Definitions that cannot be spawned directly are skipped; each remaining definition
			// spawns once at the board centre.
			if ( !def.CanSpawnDirectly ) continue;

			DrawnObject.CreateAtPointAndSwoopToFreeCell( toSpawn, new Vector2( Board.Instance.CenterX, Board.Instance.CenterY ) );
		}
	}

	/// <summary>
	/// Confirmation callback for SpawnAllDragons, cached the same way as cmr.
	/// </summary>
	private static Action cms;
	public static void SpawnAllDragons()
	{
		if ( !Game.InLevelOrHome ) return;

		string title = "Spawn All Dragons?";
		string text = "Do you really want to spawn ALL DRAGONS?";
		string label = "Do it!";
		bool destructive = true;
		if ( cms == null ) cms = SpawnAllDragons_Confirmed;
		BrataRen.MergeDragons.UI.PopupManager.Show( ModalGeneric2ButtonDefinition.Presets.Simple2Button( title, text, label, destructive, cms ),
			PopupAdditionMode.STACK );
	}

	private static void SpawnAllDragons_Confirmed()
	{
		foreach ( string toSpawn in MatchObjectDefinition.Definitions.Keys )
		{
			MatchObjectDefinition def = MatchObjectDefinition.Definitions[toSpawn];
			if ( !def.CanSpawnDirectly ) continue;
			// Keeps only definitions that are monsters or eggs, and only if they can be spawned
			// directly.
			if ( def.Type != MatchObjectDefinitionTypeID.Monster && !def.IsEgg ) continue;

			DrawnObject.CreateAtPointAndSwoopToFreeCell( toSpawn, new Vector2( Board.Instance.CenterX, Board.Instance.CenterY ) );
		}
	}

	public static void SpawnObjectType( string prefabSubstring )
	{
		// Spawns a single copy through the exact-ID-or-substring path below.
		SpawnObjectType( prefabSubstring, 1 );
	}

	public static void SpawnObjectType( string prefabID, int numToSpawn )
	{
		if ( !Game.InLevelOrHome ) return;

		
		// An exact key match spawns that ID only. Any other string goes to SpawnMass as a
		// substring. An exact match that cannot be spawned directly returns here and does not fall
		// back.
		if ( MatchObjectDefinition.Definitions.ContainsKey(prefabID) ) 
		{
            var def = MatchObjectDefinition.Definitions[prefabID];
            if ( !def.CanSpawnDirectly ) return;

            // Asset-bundled IDs wait for the prefab to load. Spawning then runs in the callback,
            // later than this call returns, and nothing spawns if the loaded prefab is null.
            if ( GServ2.GetAssetBundleService().IsAssetBundled(prefabID) )
            {
                PrefabDB.GetPrefabAsync<GameObject>(prefabID, (prefab) =>
                {
                    // Sanity Check 
                    if (prefab != null)
                    {
                        // numToSpawn is captured by the callback, so the count given to this call
                        // is the one used after loading finishes.
                        for (int i = 0; i < numToSpawn; i++)
                        {
                            DrawnObject.CreateAtPointAndSwoopToFreeCell(prefabID, new Vector2(Board.Instance.CenterX, Board.Instance.CenterY));
                        }
                    }
                });
            }
            else
            {
                for ( int i = 0; i < numToSpawn; i++ )
                {
                    DrawnObject.CreateAtPointAndSwoopToFreeCell( prefabID, new Vector2( Board.Instance.CenterX, Board.Instance.CenterY ) );
                }
            }
        }
		else SpawnMass( prefabID, numToSpawn );
	}

	public static void SpawnMass( string prefabSubstring )
	{
		// Spawns one copy of every spawnable definition whose ID contains the substring.
		SpawnMass( prefabSubstring, 1 );
	}

	public static void SpawnMass( string prefabSubstring, int numToSpawn )
	{
		if ( !Game.InLevelOrHome ) return;

		// Example: SpawnMass("Egg", 2) spawns two of each directly spawnable key containing "Egg".
		// The match is case-sensitive, no match spawns nothing, and an empty substring matches
		// every key.
		foreach ( string toSpawn in MatchObjectDefinition.Definitions.Keys )
		{
			MatchObjectDefinition def = MatchObjectDefinition.Definitions[toSpawn];
			if ( !def.CanSpawnDirectly ) continue;

			if ( toSpawn.Contains( prefabSubstring ) )
			{
				for ( int i = 0; i < numToSpawn; i++ )
				{
					DrawnObject.CreateAtPointAndSwoopToFreeCell( toSpawn, new Vector2( Board.Instance.CenterX, Board.Instance.CenterY ) );
				}
			}
		}
	}

	//Summons the objects depending on their id,
	//id - string with just the object(like Bubble_16) or an array of ID's(eg: "Attackum_1, Attackum_8, Attackum_12")
	//counts - single number(how many objets to spawn, if id is more than one, this way all objets will have the same number of spawns), or array with specific numbers of spawns, every number indicates how many spawns of its consecutive object inside the id array ex ( id = "Attackum_2,Attackum_6" count = 1 ) this way both objects will spawn once)
	public static void SpawnFromList(string ids, string counts)
	{
		// Split always returns at least one element, so the length check below always passes and
		// iCounts is never null when it reaches SpawnFromList_Ex.
		string[] sIds = ids.Split(',');
		string[] sCounts = counts.Split(',');
		int[] iCounts = null;

		if (sCounts.Length > 0)
        {
			iCounts = new int[sCounts.Length];
			for (int i = 0; i < iCounts.Length; i++)
            {
				// Convert.ToInt32 throws on text that is not an integer, so one bad count aborts
				// the whole command before anything spawns.
				iCounts[i] = Convert.ToInt32(sCounts[i]);
            }
        }

		// Example: ids "A,B" with counts "1,3" spawns A once and B three times. With counts "1"
		// the lengths are 2 and 1, and SpawnFromList_Ex refuses the call.
		SpawnFromList_Ex(sIds, iCounts);
	}

	private static void SpawnFromList_Ex(string[] ids, int[] counts)
    {
		// SpawnFromList always passes non-null arrays, so this guard only matters for other
		// callers.
		if ( ids == null || counts == null )
        {
			GuiManager.ErrorMessage( "Either the IDs string array or Counts int array were null." );
			return;
		}

		// Each count belongs to the ID at the same index, so both arrays must be the same length.
		if( ids.Length != counts.Length )
        {
			GuiManager.ErrorMessage( "Expected 2 arrays: string array of IDs, and int array of counts. They need to match in length. Lengths were not matching." );
			return;
        }

		for( int i = 0; i < ids.Length; i++ )
        {
			for( int j = 0; j < counts[i]; ++j )
            {
				// Uses Vector2.zero as the spawn point, unlike the board-centre point used by the
				// other spawn commands. There is no in-level check and no definition lookup here.
				DrawnObject.CreateAtPointAndSwoopToFreeCell( ids[i], Vector2.zero );
			}
        }
    }

	public static void SpawnFlowers()
	{
		// Each call spawns three copies. An ID that is not an exact definition key falls back to
		// spawning every spawnable key that contains it.
		SpawnObjectType( "Dreamflower_5", 3 );
		SpawnObjectType( "LifeTree_7", 3 );
		SpawnObjectType( "Elder_Tree_9", 3 );
		SpawnObjectType( "Elder_Tree_10", 3 );
		SpawnObjectType( "Sp_Elder_Tree_7", 3);
		SpawnObjectType( "Green_Treen_9", 3);
		SpawnObjectType( "Green_Treen_4", 3);
		SpawnObjectType( "Green_Treen_5", 3);
	}

	public static void DestroyAllObjects()
	{
		List<DrawnObject> list = DrawnObject.GetAllDrawnObjects();
		foreach ( DrawnObject obj in list )
		{
			// Icon objects are left alone; every other drawn object is asked to die with the cheat
			// reason.
			if ( obj.IsIcon ) continue;
			obj.TrySetToSetToDying( DeathReasonID.CheatUsed );
		}
	}

	public static void SetPremium( int amount )
	{
		// The cap call runs with the same amount before the amount is set, and the set passes
		// forceUlt as true. The three setters below follow the same order.
		Currencies.MakeSureCapIsAtLeast( CurrencyID.Premium, amount );
		Currencies.SetCurrencyAmount( CurrencyID.Premium, amount, forceUlt: true );
	}

	public static void SetStone( int amount )
	{
		Currencies.MakeSureCapIsAtLeast( CurrencyID.Stone, amount );
		Currencies.SetCurrencyAmount( CurrencyID.Stone, amount, forceUlt: true );
	}

	public static void SetCoins( int amount )
	{
		Currencies.MakeSureCapIsAtLeast( CurrencyID.Emblems, amount );
		Currencies.SetCurrencyAmount( CurrencyID.Emblems, amount, forceUlt: true );
	}

	public static void SetEnergy( int amount )
	{
		Currencies.MakeSureCapIsAtLeast( CurrencyID.Energy, amount );
		Currencies.SetCurrencyAmount( CurrencyID.Energy, amount, forceUlt: true );
	}

	public static void SetCapCoins( int amount )
	{
		// Changes only the cap. SetCoins uses the Emblems currency too, so the two commands affect
		// the same currency.
		Currencies.DEBUG_CheatCapTo( CurrencyID.Emblems, amount );
	}

	public static void SetCapStone( int amount )
	{
		Currencies.DEBUG_CheatCapTo( CurrencyID.Stone, amount );
	}

	public static void SetDragonPower( int power )
	{
		DrawnObject.CheatDragonPowerTo( power );
	}

	public static void ShakeCamera( float amount, float seconds )
	{
		Tween.ShakeCamera( amount, seconds );
	}

	public static void HealAllLand()
	{
		// Needs a loaded level. Each dead cell is healed with a one-second duration.
		if ( Game.Instance.CurrentLevel == null ) return;

		foreach ( Cell cell in Board.Instance.DeadCells )
		{
			cell.DeathComponent.InstantHeal( duration: 1f );
		}
	}

	public static void HealTiles( int numToHeal )
	{
		for ( int i = 0; i < numToHeal; ++i )
		{
			// Stops once the index runs past the dead-cell list. Example: asking for 5 with 3 dead
			// cells heals indices 0 to 2, then returns at i = 3.
			if ( Board.Instance.DeadCells.Count <= i ) return;
			Cell cell = Board.Instance.DeadCells[i];
			cell.DeathComponent.InstantHeal( duration: 1f );
		}
	}

	public static void KillTiles( int numToKill )
	{
		for ( int i = 0; i < numToKill; ++i )
		{
			// Always takes the first living cell on each pass and stops early once none remain.
			if ( Board.Instance.LivingCells.Count == 0 ) return;
			Cell cell = Board.Instance.LivingCells[0];
			cell.MakeDead( 1 );
		}
	}

	public static void Win()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		// Home areas cannot be won, so the command ignores them.
		if ( Game.Instance.CurrentLevel.Data.IsAHomeArea ) return;

		// All land is healed before the level-complete call runs.
		HealAllLand();
		Game.Instance.LevelCompleted();
	}

	public static void SpawnNextEnemy()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		// The enemy commands below all need a current level that has an enemy scenario, and only
		// log a message otherwise.
		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null )
		{
			Globals.LogUnityMessage( "This level has no Enemy Scenario Director!" );
			return;
		}

		EnemyDirector.Instance.Cheat_SpawnNextEnemy();
	}

	public static void NextOnslaught()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null )
		{
			Globals.LogUnityMessage( "This level has no Enemy Scenario Director!" );
			return;
		}

		EnemyDirector.Instance.ForceNextOnslaught();
	}

	public static void ForceAnEnemy()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null )
		{
			Globals.LogUnityMessage( "This level has no Enemy Scenario Director!" );
			return;
		}

		EnemyDirector.Instance.ForceAnEnemy();
	}

	public static void EnemiesOff()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null )
		{
			Globals.LogUnityMessage( "This level has no Enemy Scenario Director!" );
			return;
		}

		// Sets the global off flag first, then tells every current enemy to die with the cheat
		// reason.
		DEBUG.EnemiesOff = true;
		Globals.LogUnityMessage( "Enemies are OFF." );
		foreach ( Enemy enemy in Enemy.Enemies )
		{
			enemy.TrySetToSetToDying( DeathReasonID.CheatUsed );
		}
	}

	public static void EnemiesOn()
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		if ( Game.Instance.CurrentLevel.Data.EnemyScenario == null )
		{
			Globals.LogUnityMessage( "This level has no Enemy Scenario Director!" );
			return;
		}

		// Only clears the flag; enemies killed by EnemiesOff are not brought back.
		DEBUG.EnemiesOff = false;
		Globals.LogUnityMessage( "Enemies are back ON again." );
	}

	/// <summary>
	/// Pack ID used when TestPurchase is called without an argument.
	/// </summary>
	private const string k_testUnityIAPPurchaseID = "tiny";
	public static void TestPurchase()
	{
		if ( !Billing.Ready ) return;
		// Requires billing to be ready and at least one pack definition. The overload below skips
		// both checks and only verifies that the ID is in DefinitionMap.
		if ( PremiumCurrencyPackDefinition.Definitions.Count == 0 ) return;

		TestPurchase( k_testUnityIAPPurchaseID );
	}

	public static void TestPurchase( String itemID )
	{
		if ( !PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey( itemID ) )
		{
			GuiManager.ErrorMessage( "Could not find purchasable item definition with Unity IAP ID: " + itemID );
			return;
		}

		Billing.Instance.TryMakePurchase( PremiumCurrencyPackDefinition.DefinitionMap[itemID] );
	}

	public static void ShowRatingDialog()
	{
		UniRate.Instance.PromptIfNetworkAvailable();
	}

	public static void TryShowRatingDialog()
	{
		bool success = Game.Instance.TryShowRatingDialog();
		// Reports an error when Game's own requirement check refuses the prompt; ShowRatingDialog
		// above goes to UniRate without that check.
		if ( !success ) GuiManager.ErrorMessage( "The requirements for showing the Rating prompt have not been met yet." );
	}

	public static void ResetRatingDialog()
	{
		UniRate.Instance.Reset();
	}

	public static void SetEnergySecsLeft( int secondsLeft )
	{
		// Sets the next energy time first, then tells the energy label in the scene, if there is
		// one, to refresh.
		Currencies.s_nextEnergyTime = new TimeStamp( secondsLeft );
		Component_EnergyAppointment energyLabel = UnityEngine.Object.FindObjectOfType<Component_EnergyAppointment>();
		if ( energyLabel == null ) return;

		energyLabel.Cheat_ApptChanged();
	}

	/// <summary>
	/// These flags stay set until cleared, for example by WakeAll, which clears both.
	/// </summary>
	public static void RelaxAll( bool relax ) { DEBUG.ForceAllMonstersToRelax = relax; }
	public static void SleepAll( bool sleep ) { DEBUG.ForceAllMonstersToSleep = sleep; }

	public static void WakeAll()
	{
		DEBUG.ForceAllMonstersToSleep = false;
		DEBUG.ForceAllMonstersToRelax = false;

		// Both force flags are cleared first. Without any monster houses the method stops there
		// and ejects no monsters.
		if ( !DrawnObject.CategoryObjects.ContainsKey( CategoryID.MonsterHouse ) ) return;
		List<DrawnObject> houses = DrawnObject.CategoryObjects[CategoryID.MonsterHouse];
		foreach ( DrawnObject house in houses )
		{
			// Each house wakes its dragons and then ejects every monster without rest.
			house.Home.SpedUp_WakeAllDragons();
			house.Home.EjectAllMonstersWithoutRest();
		}
	}

	public static void SetTimesWonSinceLastReward( int timesWon )
	{
		if ( Game.Instance.CurrentLevel == null ) return;
		// Needs a loaded level; writes the counter straight into the level's data.
		Game.Instance.CurrentLevel.Data.TimesWonSinceLastReward = timesWon;
	}

	public static void DiscoverAll()
	{
		// Sets every definition to Discovered. Unlike DiscoverObj, nothing is added to the
		// new-discovery list and the HUD is not refreshed.
		foreach ( MatchObjectDefinition def in MatchObjectDefinition.Definitions.Values )
		{
			def.m_discoveryState = DiscoveryItemStateID.Discovered;
		}
	}

	public static void UnfogAll()
	{
		foreach ( Component_FogArea fog in Board.Instance.m_fogMap.FogAreas.Values )
		{
			// Clears every fog area on the board at once.
			fog.DEBUG_UnfogInstantly();
		}
	}

	public static void ToggleCameraDebug()
	{
		DEBUG.CameraDebugCoordsEnabled = !DEBUG.CameraDebugCoordsEnabled;
		// The state overlay always follows the coords overlay, so a single toggle turns both on or
		// both off.
		DEBUG.CameraDebugStateEnabled  = DEBUG.CameraDebugCoordsEnabled;

		// Labels are shown or hidden only in a level, home area or world map; in other states only
		// the flags change.
		if ( Game.InLevelOrHome )
		{
			Singleton<InLevel_UIEventHandler>.Instance.Label_Debug_CameraText.gameObject.SetActive( DEBUG.CameraDebugCoordsEnabled );
			Singleton<InLevel_UIEventHandler>.Instance.Label_Debug_CameraState.gameObject.SetActive( DEBUG.CameraDebugStateEnabled );
		} else if ( Game.InWorld )
		{
			Singleton<WorldMap_UIEventHandler>.Instance.Label_Debug_CameraText .gameObject.SetActive( DEBUG.CameraDebugCoordsEnabled );
			Singleton<WorldMap_UIEventHandler>.Instance.Label_Debug_CameraState.gameObject.SetActive( DEBUG.CameraDebugStateEnabled );
		}
	}

	public static void ToggleLevelUnlocks()
	{
		// Works only on the world map, through the handler for its unlock-all button.
		if ( !Game.InWorld ) return;

		Singleton<WorldMap_UIEventHandler>.Instance.UnlockAllLevelsButtonClicked();
	}

	public static void ShowPreRateDialog()
	{
		Game.Instance.ShowPreRateDialog();
	}


	//  Shop  ---------------
	public static void Shop_ResetOneTimePurchases()
	{
		ShopSaveManager.Debug_ResetOneTimePurchases();
	}

	public static void Shop_ResetUnlocks()
	{
		ShopSaveManager.Debug_ResetShopUnlocks();
	}
	public static void Shop_ResetTimedShop()
	{
		// Saves player data right after the reset so it persists. The two shop resets above do not
		// save here.
		ShopSaveManager.Debug_ResetTimedShopEntries();
		G2.SavePlayerData( SaveData_PlayerData.GetSaveDataObject() );
		Debug.LogWarning( "[BrataRen] DEBUG -- reset timed shop entries" );
	}

	public static void SetQualityLow( bool val )
	{
		Game.IsOnLowQuality = val;
	}

	public static void DailyPass_Clear() { DailyPass.Debug_ClearDailyPass (); }
	public static void DailyPass_ClearToday() { DailyPass.Debug_SetTodayAsNotCollected (); }
	public static void DailyPass_SetDaysLeft(int numDaysLeft) { DailyPass.Debug_SetDaysLeft (numDaysLeft); }


	public static void DeleteAllSaves()
	{
		SaveLoad.DELETE_ALL_SAVES();
	}


	public static void SetStars( int numStars )
	{
		// Sets the total directly and then updates the shop pips to match.
		LevelDataManager.TotalLevelStarsEarned = numStars;
		Currencies.UpdateShopPips();
	}

	public static void AddCampStars( int numStars )
	{
		if ( !Game.InAHomeArea ) 
		{
			Debug.Log ("NOTICE: Add Camp Stars must be called while in Camp.");
			return;
		}
		
		foreach(var g in GoalManager.AllGoals){
			// Skips goals that are already complete, fog goals, and goals outside Level_Home.
			if (g.Complete || g.LevelID != "Level_Home" || g.IsFogGoal) continue;
			
			g.ForceComplete();
			g.Debug_TryCompleteGoalInUI();
			--numStars;
			
			// The count is checked after completing a goal, so a count of 0 or less still
			// completes one goal. This return also skips the tally refresh; the tally refresh
			// below runs only when the goals run out first.
			if( numStars <= 0)
				return; 
		}

		Singleton<InLevel_UIEventHandler>.Instance.ForceUpdateHomeStarTally( true );
	}
	
	public static void AddCampStars_ForChain( string chainID, int numStars )
	{
		if ( !Game.InAHomeArea ) 
		{
			Debug.Log ("NOTICE: Cheating camp quest stars must be called while in Camp.");
			return;
		}

		GoalChainID gcid = GoalChainID.NONE;
		
		try {
			// Any exception while parsing the chain name shows the usage message and stops the
			// command.
			gcid = Globals.GetEnumValue<GoalChainID>(chainID);
		} catch {
			GuiManager.ErrorMessage ("The first argument should be A or B or C to specify a chain, the second argument is the number of quests to complete.");
			return;
		}
		
		foreach(var g in GoalManager.AllGoals){
			if (g.Complete || g.LevelID != "Level_Home" || g.IsFogGoal) continue;
			
			// Same goal filter as AddCampStars, limited to goals in the chosen chain; the same
			// early-return rules apply.
			if (g.ChainID != gcid) continue;

			g.ForceComplete();
			g.Debug_TryCompleteGoalInUI();
			--numStars;
			
			if( numStars <= 0)
				return;
		}

		Singleton<InLevel_UIEventHandler>.Instance.ForceUpdateHomeStarTally( true );
	}

	public static void SkipQuestFromChain( int chainId )
	{
		if ( Game.Instance.CurrentLevel == null )
		{
			Debug.Log ("CurrentLevel is null");
			return;
		}
	
		// chainId is used as a direct index into ActiveStarGoals, and a null entry is logged
		// rather than skipped.
		Goal goal = Game.Instance.CurrentLevel.Data.ActiveStarGoals [chainId];

		if ( goal == null )
		{
			Debug.Log ("goal is null for chain ID: " + chainId);
			return;
		}

		goal.Skip ();
	}

	public static void WorldMapFreePan() { DEBUG.CameraBoundsUnlocked = !DEBUG.CameraBoundsUnlocked; }

	/// <summary>
	/// Sets Unity's global time scale: 0 freezes scaled time and 1 is normal speed.
	/// </summary>
	public static void TimeScale( float timeScale ) { Time.timeScale = timeScale; }

	public static void DisableGoalProgress() { GoalManager.DisableGoalProgression(); }

	public static void EnableGoalProgress() { GoalManager.EnableGoalProgression(); }

	/// <summary>
	/// Flips the UI root between active and inactive.
	/// </summary>
	public static void ToggleUI() { GuiManager.UIRoot.SetActive( !GuiManager.UIRoot.activeSelf ); }

    public static void ToggleAutonomy() { Monster.Cheat_AllAutonomyOn = !Monster.Cheat_AllAutonomyOn; }

    public static void ToggleMatching() { DEBUG.DisableMatching = !DEBUG.DisableMatching; }

	public static void SimulateAndroidBackButtonPress()
	{
		// Only sets the flag to true; nothing in this class clears it.
		TEST_SimulateAndroidBackButtonPress = true;
	}

	public static void DeleteSavedVictoryChests ()
	{
		VictoryChestManager.DeleteChestsInventory();
		// Saves player data right after deleting the chests so the empty inventory persists.
		G2.SavePlayerData( SaveData_PlayerData.GetSaveDataObject() );
	}

	public static void ResetTutorial()
	{
		// Resets tutorial state in three places: tip progress, saved tutorial data, and tracking.
		TomeTip.ResetAllProgress();
		G2.ClearTutorialData();
		Track.ResetTutorial();
	}

	public static void ToggleChallengesTestMode()
	{
		TEST_CHALLENGES_MODE_ENABLED = !TEST_CHALLENGES_MODE_ENABLED;
	}

	public static void ToggleAlwaysProgressionDupe()
	{
		TEST_ALWAYS_PROGRESSION_DUPE = !TEST_ALWAYS_PROGRESSION_DUPE;
	}

	public static void DumpTimerData()
	{
		// Reads the stored timer JSON with an empty default, so a missing key and an empty value
		// both log NULL.
		string json = GServ2.GetDB().GetString( "md__timermanager", string.Empty );
		if ( !string.IsNullOrEmpty( json ) ) Debug.Log( "DumpTimerData:\n" + json );
		else Debug.Log( "DumpTimerData: NULL" );
	}

	public static void RemoveTimersFromDisk()
	{
		List<string> list = GServ2.GetTimerService().GetTimerIDList();
		// Returns when there is no list or it is empty; otherwise each listed timer ID is removed
		// through the timer service.
		if ( list == null || list.Count <= 0 ) return;

		for ( int i = 0; i < list.Count; ++i ) {
			GServ2.GetTimerService().RemoveTimer( list[i] );
		}
	}

	public static void ShowTutorial( string id )
	{
		// Repeats are allowed only for this one dialog, and the previous setting is put back once
		// ShowDialog returns.
		bool oldVal = DEBUG.Tips_AllowRepeats;
		DEBUG.Tips_AllowRepeats = true;
		TomeTip.ShowDialog( id );
		DEBUG.Tips_AllowRepeats = oldVal;
	}

	public static void SpawnNextDailyChest()
	{
		GDaily.FastForwardToNextChest();
	}

	public static void WinNextLevel()
	{
		// Needs both the world map manager and its UI handler.
		if ( !Singleton<WorldMapManager>.Exists || !Singleton<WorldMap_UIEventHandler>.Exists ) {
			Debug.LogWarning( " ==> DEBUG ==> Failed to auto-win level: world map does not exist." );
			return;
		}
		
		string levelID = Singleton<WorldMap_UIEventHandler>.Instance.LevelInfoPanelScript.GetCurrentLevelID();
		// Uses the level shown in the info panel, or the highest unlocked level when no panel
		// level is set.
		if (string.IsNullOrEmpty (levelID)) 
		{
			WorldMapLocation wmapLoc = Singleton<WorldMapManager>.Instance.GetHighestUnlockedLevel();
			if ( wmapLoc == null ) {
				Debug.LogWarning( " ==> DEBUG ==> Failed to auto-win level: couldn't choose a level!" );
				return;
			}
			levelID = wmapLoc.m_levelID;
		}
		LevelData data;
		if ( !LevelDataManager.LevelData.TryGetValue( levelID, out data ) ) {
			Debug.LogWarningFormat( " ==> DEBUG ==> Failed to auto-win level {0}: level data not found!", levelID );
			return;
		}
		
		// Refuses levels that were already won, so it never overwrites existing stats.
		if ( data.TimesWon > 0 ) {
			Debug.LogWarningFormat( " ==> DEBUG ==> Failed to auto-win level {0}: level was already completed!", levelID );
			return;
		}

		Debug.Log (" ==> DEBUG ==> auto-win selected level: " + levelID);

		if ( data.TimesWon == 0 ) {
			// Marks the level as completed for the first time, before the world map reloads below.
			Game.Instance.m_levelIDJustCompletedForFirstTime = levelID;
		}
		
		// Writes minimal winning stats, stores the data back into the dictionary, copies the same
		// values into the save object and saves it under the level's ID.
		data.TimesWon = 1;
		data.BestTime = 1;
		data.HighScore = 100;
		data.MaxStarsAchieved = 1;
		LevelDataManager.LevelData [levelID] = data;
		
		SaveData_LevelStats saveData = data.GetSaveDataObject();
		saveData.m_timesWon          = data.TimesWon;
		saveData.m_bestTime          = data.BestTime;
		saveData.m_highScore         = data.HighScore;
		saveData.m_maxStarsAchieved  = data.MaxStarsAchieved;
		G2.SaveLevelStats( saveData, data.LevelID );
		
		// Reloads the world map, passing true to the load request.
		Game.Instance.Request_LoadWorldMap( true );
	}

	/// <summary>
	/// Only logs an error; it changes no currency or timer.
	/// </summary>
	public static void SetLifeSecsLeft( int secondsLeft ) { Debug.LogError( "'Life' currency is deprecated!" ); }

	/// <summary>
	/// Holds definitions taken out by RemoveMatchObjectData. Entries are never removed, so any
	/// cached name can be restored again later.
	/// </summary>
	private static Dictionary<string, MatchObjectDefinition> dataCache = new Dictionary<string, MatchObjectDefinition>();

	private static bool m_keyPauseDownLastFrame = false;
}
