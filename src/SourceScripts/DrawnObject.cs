/*
 * Holds the shared registries of live DrawnObjects and converts each object to and from its save
 * record. GetSaveDataForAllDrawnObjects walks DrawnObjectLists, filters it through GetSaveList and
 * ShouldSaveToLevelFile, and calls GetSaveDataObject on each object. That method writes values
 * plus m_exists_ flags that tell the loader which parts hold real data. LoadFromSave_Entity
 * rebuilds one object: it remaps some prefab names, creates the object and hands the record to
 * InitFromSaveData, which restores guid, size and position before the other state and ends with
 * MainInitialization. When no prefab can be created, the record becomes a temporary object or a
 * loot orb.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BrataRen.MergeDragons.DragonBook;

public partial class DrawnObject : MonoBehaviour, IComparable
{

	public static int TotalDragonPower = 0;
	public static DragonPowerHeadlineStyleID DragonPowerHeadlineStyle = DragonPowerHeadlineStyleID.OverallDelta;

	/// <summary>
	/// Maps each definition to the live objects built from it; saving, GetAllDrawnObjects and the
	/// dragon book merge count all read from this map.
	/// </summary>
	public static UberDictionary<MatchObjectDefinition, List<DrawnObject>> DrawnObjectLists = new UberDictionary<MatchObjectDefinition, List<DrawnObject>>("DrawnObjectLists","DrawnObject.cs");
	/// <summary>
	/// Looks up live objects by their unique guid; InitFromSaveData adds the restored guid here
	/// through AddToGuidMap.
	/// </summary>
	public static UberDictionary<ulong, DrawnObject> GuidMap = new UberDictionary<ulong,DrawnObject>("GuidMap","DrawnObject.cs");

	public static float k_MIN_SHRINK_SCALE_FROM_TAP_AND_HARVEST = 0.5f;

	// these arrays store things in it so that we don't have to check the type of things all the time.

	// This one stores things that it can be harvested from.
	public static List<DrawnObject> Harvestables = new List<DrawnObject>();

	// This one stores things that we decided aren't on the match grid from a gameplay point of view - like trees.
	// In this case, there is something misnamed -- CellSprite also uses the "cells" nomenclature.  A match cell is a 
	// little different than a simple clickable area.  Match cells are areas that a match can occur in.  So Normal
	// match grid objects are things that are present in the match grid, while Buildings are things that aren't present.
	public static List<DrawnObject> OffGridObjects = new List<DrawnObject>();

	// This one stores things that we can construct a new building with.
	public static List<DrawnObject> Buildables = new List<DrawnObject>();

	// This stores a list of things that can be stolen...maybe
	public static List<DrawnObject> Stealables = new List<DrawnObject>();

	// This stores a list of things that can be broken by enemies...maybe
	public static List<DrawnObject> EnemyBreakables = new List<DrawnObject>();
	
	// This stores a list of things that are being protected by Living Dragons on the field
	public static List<DrawnObject> LivingDragonBreakables = new List<DrawnObject>();

	public static UberDictionary<CategoryID, List<DrawnObject>> CategoryObjects = new UberDictionary<CategoryID, List<DrawnObject>>("CategoryObjects", "DrawnObject.cs");

	// Every DrawnObject has a globally unique guid
	public static ulong s_guidCounter = 1;
	private static ulong s_highestGuidFound = 0;

	/// <summary>
	/// Built lazily on the first load, then reused for every later load.
	/// </summary>
	private static Dictionary<string, string> halloweenEventItemsToNormalItems = null;

	/// <summary>
	/// An object counts as mergeable from the dragon book only while its component is still alive
	/// and it is in a selectable state.
	/// </summary>
	public virtual bool IsMergeableFromDragonBookUI()
	{
		return Verify() && IsInASelectableState();
	}

	/// <summary>
	/// A list is skipped if it holds fewer than 5 objects when Game.PreferDragonMerge5 is set, or
	/// fewer than 3 otherwise. Within a kept list, the first three mergeable objects found add one
	/// to the result, so each definition adds at most 1. For example, with the flag off, a list of
	/// 4 objects where 3 are selectable adds 1; with the flag on, the same list is skipped.
	/// </summary>
	public static int CountMergesForDragonBookPIP()
	{
		int mergeCount = 0;
		foreach (List<DrawnObject> list in DrawnObjectLists.Values)
		{
			if (list == null || list.Count < (Game.PreferDragonMerge5 ? 5 : 3)) { continue; }
			// Only the first entry is checked, because every entry in a list shares the list's
			// definition key.
			if (!IsTypeMergeableFromDragonBook(list[0].Definition)) { continue; }
			int countInSet = 0;
			foreach (DrawnObject obj in list)
			{
				if (!obj.IsMergeableFromDragonBookUI()) { continue; }
				if (++countInSet == 3)
				{
					mergeCount++;
					break;
				}
			}
		}
		return mergeCount;
	}

	/// <summary>
	/// Monsters always qualify. Eggs qualify only when some breed in GameData has an id equal to
	/// the egg's ChainLocID.
	/// </summary>
	public static bool IsTypeMergeableFromDragonBook(MatchObjectDefinition definition)
	{
		return definition.IsAMonsterDef || (definition.IsEgg && GameData.breeds.Any(b => b.id == definition.ChainLocID));
	}

	// Verify will return false if this dawnObject component is destroyed (has no gameObject).
	public bool Verify()
	{
		// Unity overloads == so that a destroyed component compares equal to null. This catches a
		// stale reference even though the C# reference itself is set.
		if (this == null)
		{
			GuiManager.ErrorMessage("Error: DrawnObject has been destroyed (gameobject is null), but something is attempting to access it with DrawnObject.Verify().");
			return false;
		}
		return (gameObject != null);
	}

	/// <summary>
	/// Sorts ascending by CollectionBookSortOrder. A null argument or a non-DrawnObject returns 1,
	/// which places this object after it; the second case also reports an error.
	/// </summary>
	public int CompareTo(object obj)
	{
		if (obj == null) { return 1; }
		DrawnObject toCompare = obj as DrawnObject;
		if (toCompare == null)
		{
			GuiManager.ErrorMessage("Trying to use IComparable to compare DrawnObjects, but passed in a non-DrawnObject to compare: " + obj.ToString());
			return 1;
		}
		if (Definition.CollectionBookSortOrder < toCompare.Definition.CollectionBookSortOrder) { return -1; }
		if (Definition.CollectionBookSortOrder > toCompare.Definition.CollectionBookSortOrder) { return 1; }
		return 0;
	}
	
	//
	// SAVE & LOAD
	//
	
	// Creates your save data.
	public SaveData_DrawnObject GetSaveDataObject()
	{
		SaveData_DrawnObject drawnObj = new SaveData_DrawnObject();
		// The save reads OriginalDefinition. When it is null, prefab name, size and cell-placement
		// flag fall back to the instance's own fields.
		MatchObjectDefinition def = OriginalDefinition;
		drawnObj.Definition = def;
		drawnObj.m_guid = m_guid;

		drawnObj.m_isOriginalObjectInitialized = isOriginalObjectInitialized;

		drawnObj.m_prefabName = def?.PrefabName ?? PrefabName;
		drawnObj.m_widthInTiles = def?.WidthInTiles ?? WidthCell;
		drawnObj.m_heightInTiles = def?.HeightInTiles ?? HeightCell;
		drawnObj.m_requiresCellPlacement = def?.RequiresCellPlacement ?? RequiresCellPlacement;
		
		// Each drawnObject must implement this function to describe their specific save data.
		if (HasSavablePosition())
		{
			drawnObj.m_exists_position = true;
			// Cell-placed objects save their meta cell's X and Y with the root's current z;
			// everything else saves the root's world position. For example, a meta cell at (4, 7)
			// with root z of -0.5 is saved as (4, 7, -0.5).
			drawnObj.m_position = drawnObj.m_requiresCellPlacement && m_metaCell != null ? new Vector3(m_metaCell.X, m_metaCell.Y, Root.transform.position.z) :
				Root.transform.position;

			if (def != null)
				drawnObj.m_position = Globals.WideLevelBoundsCheck(Definition, drawnObj.m_position);
		}
		
		// Taps are flagged as saved only when the definition allows more than zero taps; a null
		// definition gives 0 and clears the flag.
		drawnObj.m_exists_tapsLeft = (def?.NumTaps.Max ?? 0) > 0;
		drawnObj.m_tapsLeft = m_tapsLeft;
		drawnObj.m_startingTaps = m_startingTaps;
		drawnObj.m_exists_tapRechargeTimer = def?.TapBehavior?.RechargesTaps == true && m_tapRechargeTimer != null;
        drawnObj.m_tapRechargeTimer = m_tapRechargeTimer?.GetSaveDataObject();
		drawnObj.m_onTapCostPaid = m_onTapCostPaid;
		
		// Flagged true when there is no definition or when its harvest is exhaustible; only an
		// explicit false clears it.
		drawnObj.m_exists_harvestCharges = def?.HarvestIsExhaustible != false; // infix operator doesn't like !
		drawnObj.m_harvestChargesLeft = m_harvestChargesLeft;
		drawnObj.m_startingHarvestCharges = m_startingHarvestCharges;
		
		drawnObj.m_exists_deathTimer = def?.DiesAfterTimeout == true && m_deathTimer != null;
		drawnObj.m_deathTimerData = m_deathTimer?.GetSaveDataObject();
		
		if(Constructible != null)
		{
			drawnObj.m_exists_constructible = true;
			drawnObj.m_constructibleData = Constructible.GetSaveDataObject();
		}

		if(HasCustomLoot)
		{
			drawnObj.m_exists_customLootBundle = true;
			drawnObj.m_customLootData = CustomLootBundle.GetSaveDataObject();
		}
		
		// Spawn charges are saved for a spawn component with finite spawns, or for a temporary
		// object that recorded a spawn component.
		if((m_spawnComponent != null && !m_spawnComponent.m_spawnDef.HasInfiniteSpawns) || (IsTemporary && spawnComponentExists))
		{
			drawnObj.m_exists_spawnChargesLeft = true;
			drawnObj.m_spawnChargesLeft = m_spawnChargesLeft;
		}

		// An empty label is treated as no label and is not saved.
		if (ObjectLabel != null && ObjectLabel.Text != string.Empty)
		{
			drawnObj.m_exists_objectLabelComponent = true;
			drawnObj.m_objectLabelComponent = ObjectLabel.GetSaveDataObject();
		}

		if(IsAMonster)
		{
			drawnObj.m_exists_monsterData = true;
			drawnObj.m_monsterData = AsMonster.GetMonsterSaveDataObject();
		}
		
		EnemySpawnNexus nexus = GetComponent<EnemySpawnNexus>();
		if(nexus != null)
		{
			drawnObj.m_exists_enemyNexus = true;
			drawnObj.m_enemyNexus = nexus.GetSaveDataObject();
		}
		
		drawnObj.m_hp = HP;

		// As with harvest charges, this stays true unless the definition explicitly says false.
		drawnObj.m_exists_dynamicStrength = def?.UsesDynamicStrength != false;
		drawnObj.m_dynamicStrength = m_dynamicStrength;
		
		
		if(m_homeComponent != null)
		{
			drawnObj.m_exists_monsterHome = true;
			drawnObj.m_monsterHomeComponent = m_homeComponent.GetSaveDataObject();
		}
		
		if(State == MatchStateID.BeingCarried)
			drawnObj.m_isBeingCarried = true;

		var am = GetComponent<Component_AlarmBonus>();
		if (am)
		{
			drawnObj.m_exists_alarmBonus = true;
			drawnObj.m_alarmBonusId = am.alarmClock.id;
			drawnObj.m_alarmBonusStartingTime = am.startingTime;
		}

		// The loader reads this flag back to decide whether the object keeps immunity to death on
		// creation.
		drawnObj.m_wasDeadWhenSaved = this.Dead;

		return drawnObj;
	}

	// Calls GetSaveDataObject for all DrawnObjects.
	public static List<SaveData_DrawnObject> GetSaveDataForAllDrawnObjects()
	{
		// Only objects that pass GetSaveList's filter are saved, and in the order DrawnObjectLists
		// yields them.
		List<DrawnObject> toSave = GetSaveList();

		if(DEBUG.PrintSaveLoadMessages)
			Globals.LogUnityMessage("SAVE: Getting Save List > " + toSave.Count + " DrawnObjects");

		List<SaveData_DrawnObject> savedDrawnObjects = new List<SaveData_DrawnObject>();
		foreach(DrawnObject drawnObject in toSave)
		{
			savedDrawnObjects.Add(drawnObject.GetSaveDataObject());
		}
		return savedDrawnObjects;
	}
	
	// 'Virtual' constructor - duplicates its behavior for different DrawnObjects.
	// Use this to create individual DrawnObjects when
	// loading from a save file.  The save file has a list of all loaded
	// DrawnObjects, and what their individual properties are
	public static DrawnObject LoadFromSave_Entity(SaveData_DrawnObject loadData, bool droppedFromInstanceLoot = false)
	{
		// Null load data is reported and returns null; the message can carry no prefab name in
		// this case.
		if(loadData == null)
		{
			GuiManager.ErrorMessage("Save file contains prefab that no longer exists: " + loadData?.m_prefabName);
			return null;
		}
		
		string prefabName = loadData.m_prefabName;

		if (halloweenEventItemsToNormalItems == null)
		{
			halloweenEventItemsToNormalItems = new Dictionary<string, string>();
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_Seed", "HauntedHouse_Seed");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_1", "HauntedHouse_1");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_2", "HauntedHouse_2");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_3", "HauntedHouse_3");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_4", "HauntedHouse_4");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_5", "HauntedHouse_5");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_6", "HauntedHouse_6");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_7", "HauntedHouse_7");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_8", "HauntedHouse_8");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_9", "HauntedHouse_9");
			halloweenEventItemsToNormalItems.Add("Event_HauntedHouse_10", "HauntedHouse_10");
			halloweenEventItemsToNormalItems.Add("Event_GreatPumpkin", "GreatPumpkin");
			halloweenEventItemsToNormalItems.Add("Event_PileOfPumpkins", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Pumpkin_1", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Pumpkin_2", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Pumpkin_3", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Halloween_Chest_1", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Halloween_Chest_2", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Halloween_Vault_1", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Halloween_Vault_2", "Magic_Coin_3_Root");
			halloweenEventItemsToNormalItems.Add("Event_Halloween_Vault_3", "Magic_Coin_3_Root");
		}

		// The event-to-normal prefab rename applies only inside a home area; elsewhere the saved
		// event prefab name is kept.
		if (Game.InAHomeArea && halloweenEventItemsToNormalItems.ContainsKey(prefabName))
		{
			prefabName = halloweenEventItemsToNormalItems[prefabName];
		}

		// Create returns null when the prefab cannot be built, which sends the record down the
		// fallback path below.
		DrawnObject obj = Create(prefabName, null, -0.5f);
		
		if(obj != null)
		{
			if (droppedFromInstanceLoot)
				obj.DroppedFromInstanceLoot = true;
			
			obj.InitFromSaveData(loadData);
		}
		else
		{
			// A record with positive width and height is rebuilt as a temporary object of that
			// size. For example, 2 by 2 tiles gives a temporary object, while 0 by 0 falls through
			// to a loot orb at the saved position.
			bool temporary = loadData.m_widthInTiles > 0 && loadData.m_heightInTiles > 0;

			if(temporary)
			{
				MatchObjectDefinition def;
				// The definition may be missing; def then stays null and is passed on as-is.
				MatchObjectDefinition.Definitions.TryGetValue(prefabName, out def);
				DrawnObject temporaryObj = CreateTemporaryObject(prefabName, loadData.m_widthInTiles, loadData.m_heightInTiles, def);
				
				temporaryObj.InitFromSaveData(loadData);

				return temporaryObj;
			}
			else
			{
				List<SaveData_DrawnObject> toInstanceIn = new List<SaveData_DrawnObject>();
				toInstanceIn.Add(loadData);
				DrawnObject orb = LootOrb.Create(toInstanceIn);
				orb.SetRootPosition(loadData.m_position);
				return orb;
			}
		}
		
		return obj;
	}
	
	// Called after the new instance is created to associate properties
	// from the save data to the actual thing in the game...
	protected void InitFromSaveData(SaveData_DrawnObject data)
	{
		LoadedFromSave = true;

		// The guid and its string form are set before AddToGuidMap, so the map entry uses the
		// saved guid.
		m_guid = data.m_guid;
		m_guidString = m_guid.ToString();

		isOriginalObjectInitialized = data.m_isOriginalObjectInitialized;

		// The current definition's size and placement take precedence over saved values; saved
		// values are used only when no definition exists.
		WidthCell = data.Definition?.WidthInTiles ?? data.m_widthInTiles;
		HeightCell = data.Definition?.HeightInTiles ?? data.m_heightInTiles;
		_requiresCellPlacement = data.Definition?.RequiresCellPlacement ?? data.m_requiresCellPlacement;
		
		PrefabName = data.m_prefabName;

		AddToGuidMap();

		MatchObjectDefinition definition = OriginalDefinition;

		// Set the position first, since some other initialization stuff uses it.
		// Monsters are allowed to be off-board in live so they don't look weird when entering and exiting homes, trasures, etc.
		if(data.m_exists_position)
		{
			if (definition != null)
				data.m_position = Globals.WideLevelBoundsCheck(definition, data.m_position);
			SetRootPosition(data.m_position.x, data.m_position.y, data.m_position.z);
		}

		// A record without taps gets a fresh random count from the definition; otherwise the saved
		// counts are restored.
		if(!data.m_exists_tapsLeft && definition != null)
		{
			m_tapsLeft = definition.NumTaps.Random();
			m_startingTaps = m_tapsLeft;
		}
		else
		{
			m_tapsLeft = data.m_tapsLeft;
			m_startingTaps = data.m_startingTaps;
		}

		// A definition with a positive tap range never keeps a starting tap count of 0. For
		// example, a saved 0 with NumTaps 2..4 is re-rolled to a value in that range.
		if ((definition?.NumTaps.Min ?? 0) > 0 && (definition?.NumTaps.Max ?? 0) > 0 && m_startingTaps == 0)
		{
			m_tapsLeft = definition.NumTaps.Random();
			m_startingTaps = m_tapsLeft;
		}

		m_onTapCostPaid = data.m_onTapCostPaid;

		// This branch reads the definition without a null check, so non-temporary objects are
		// expected to have one.
		if (!IsTemporary)
		{
			// set / restore normal things (like from database items)
			if(definition.TapBehavior != null && definition.TapBehavior.RechargesTaps)
			{
				if(data.m_exists_tapRechargeTimer)
				{
					// The saved timer state is kept, but its period is reset to the definition's
					// RechargeTapEveryNSeconds.
					m_tapRechargeTimer = new Timer(data.m_tapRechargeTimer);
					m_tapRechargeTimer.SetOriginalTime(definition.TapBehavior.RechargeTapEveryNSeconds);
				}
				else
				{
					m_tapRechargeTimer = new Timer(definition.TapBehavior.RechargeTapEveryNSeconds);
				}
			}

            TryInitTapVisualizer();
			
			if(definition.HarvestIsExhaustible)
			{
				if(data.m_exists_harvestCharges)
				{
					m_harvestChargesLeft = data.m_harvestChargesLeft;
					m_startingHarvestCharges = data.m_startingHarvestCharges;
				}
				else
				{
					m_harvestChargesLeft = definition.HarvestCharges;
					m_startingHarvestCharges = m_harvestChargesLeft;
				}
			}

			if(definition.DiesAfterTimeout)
			{
				// The timer is built from the definition's lifetime range first; saved progress,
				// if present, then overwrites it.
				m_deathTimer = new Timer(definition.LifetimeRange);
				
				if(data.m_exists_deathTimer)
					m_deathTimer.InitFromSaveData(data.m_deathTimerData);
			}

			if(Constructible != null)
			{
				if(data.m_exists_constructible)
					Constructible.InitFromSaveData(data.m_constructibleData);
				else
				{
					// Destroying here and returning skips MainInitialization and the rest of the
					// restore for this object.
					GuiManager.ErrorMessage("Destroying object marked as Constructible in its definition, but the save data for it had no Constructible entry: " + this);
					DestroyDrawnObject_Immediate();
					return;
				}
			}
		}
		else
		{
			// Temporary objects restore only the parts whose m_exists_ flags are set and use no
			// definition defaults.
			if(data.m_exists_tapRechargeTimer)
			{
				m_tapRechargeTimer = new Timer(data.m_tapRechargeTimer);
			}

			if(data.m_exists_harvestCharges)
			{
				m_harvestChargesLeft = data.m_harvestChargesLeft;
				m_startingHarvestCharges = data.m_startingHarvestCharges;
			}

			if(data.m_exists_deathTimer)
			{
				m_deathTimer = new Timer(definition.LifetimeRange);
				m_deathTimer.InitFromSaveData(data.m_deathTimerData);
			}

			if(Constructible != null && data.m_exists_constructible)
				Constructible.InitFromSaveData(data.m_constructibleData);
		}

		if(data.m_exists_customLootBundle)
		{
			// A loot bundle already on the object is kept; the saved one is then ignored and an
			// error is reported.
			if(m_customLootBundle == null)
				m_customLootBundle = new LootBundle(data.m_customLootData);
			else
				GuiManager.ErrorMessage("Loading a custom loot bundle from save file, but this object already has a loot bundle. Is that okay? --> " + name);
		}
		
		if(data.m_exists_spawnChargesLeft)
		{
			m_spawnChargesLeft = data.m_spawnChargesLeft;
			spawnComponentExists = true;
		}
			
		if(data.m_exists_objectLabelComponent)
		{
			SetLabel(data.m_objectLabelComponent.m_labelText);
			// The loot counts as a level reward when the label matches either the localized text
			// or the raw localization key.
			if(m_customLootBundle != null)
				m_customLootBundle.IsLevelReward = data.m_objectLabelComponent.m_labelText == I2.Loc.ScriptLocalization.Script.Level_OrbRewardsLable || data.m_objectLabelComponent.m_labelText == "Script/Level_OrbRewardsLable";
		}

		if(data.m_exists_monsterData)
		{
			AsMonster.InitMonsterFromSaveData(data.m_monsterData);
		}
			
		EnemySpawnNexus nexus = GetComponent<EnemySpawnNexus>();
		if(nexus != null)
		{
			if(data.m_exists_enemyNexus)
				nexus.InitFromSaveData(data.m_enemyNexus);
			else
			{
				// As with Constructible, a missing nexus entry destroys the object and ends the
				// restore here.
				GuiManager.ErrorMessage("Destroying object marked as having EnemyNexus in its definition, but the save data for it had no Nexus entry: " + this);
				DestroyDrawnObject_Immediate();
				return;
			}
		}

		HP = data.m_hp;
		if (data.m_exists_monsterHome)
		{
			m_homeComponent = this.GetComponent<Component_MonsterHome>();
			if (m_homeComponent != null)
				m_homeComponent.InitFromSaveData(data.m_monsterHomeComponent);
		}
		if (!IsTemporary)
		{
			// Saved dynamic strength is applied to a non-temporary object only if its current
			// definition still uses dynamic strength.
			if (data.m_exists_dynamicStrength && (definition.UsesDynamicStrength))
				m_dynamicStrength = data.m_dynamicStrength;
		}
		else
		{
			if (data.m_exists_dynamicStrength)
				this.m_dynamicStrength = data.m_dynamicStrength;
		}

		if(data.m_isBeingCarried)
			SetMatchState(MatchStateID.BeingCarried);

		WasDeadWhenSaved = data.m_wasDeadWhenSaved;
		// An object that was dead when saved loses any death immunity on creation.
		MakeImmuneToDeathOnCreation = MakeImmuneToDeathOnCreation && !WasDeadWhenSaved;

		if (data.m_exists_alarmBonus)
		{
			var am = GetComponent<Component_AlarmBonus>();
			// This reads the component without a null check, so the prefab must carry
			// Component_AlarmBonus whenever the flag was saved.
			am.InitFromSave(data);
		}

		// Runs last, after all saved state and the position are in place.
		MainInitialization();
	}
	
	///////////////////////////////////////////////////////////////
	
	private static List<DrawnObject> GetSaveList()
	{
		List<DrawnObject> toReturn = new List<DrawnObject>();
		foreach(KeyValuePair<MatchObjectDefinition, List<DrawnObject>> list in DrawnObjectLists)
		{
			List<DrawnObject> currentList = list.Value;
			foreach(DrawnObject obj in currentList)
			{
				// A null entry is recorded as an exception and skipped, so one bad entry does not
				// stop the save.
				if (obj == null)
				{
					Globals.RecordException(
						"NullDrawnObjectInSaveList",
						$"Found a null drawnObject in DrawnObjectLists.Values for obj {list.Key?.PrefabName}",
						null);
					continue;
				}

				if (obj.ShouldSaveToLevelFile())
				{
					toReturn.Add(obj);
				}
			}
		}
		
		return toReturn;
	}

	private bool ShouldSaveToLevelFile()
	{
		// Monsters are routed to OwnedMonsterManager to decide whether they belong in the normal
		// level file; other objects use ShouldSave.
		if (IsAMonster)
		{
			// Check whether the mosnter should be saved to the main level file.
            return OwnedMonsterManager.ShouldSaveMonsterToNormalLevelFile(AsMonster);
		}

		return ShouldSave();
	}

	public static List<DrawnObject> GetAllDrawnObjects()
	{
		// Flattens every list with no filtering, so any null entries are copied as well.
		List<DrawnObject> toReturn = new List<DrawnObject>();
		foreach(KeyValuePair<MatchObjectDefinition, List<DrawnObject>> list in DrawnObjectLists)
		{
			List<DrawnObject> currentList = list.Value;
			
			toReturn.AddRange(currentList);
		}
		
		return toReturn;
	}

	public delegate void DeathComponentRemovedDelegate(DrawnObject drawnObj);
	/// <summary>
	/// Calls to this method are compiled out unless the ADHOC symbol is defined.
	/// </summary>
	[System.Diagnostics.Conditional("ADHOC")]
	private static void LogAdhoc(string message)
	{
		Debug.Log($"({Time.time}) [DrawnObject] {message}");
	}

	/// <summary>
	/// Coroutine: shows the dragon power floating text after a 4 second delay, but only if the
	/// object still exists by then.
	/// </summary>
	IEnumerator ShowDragonPowerIncreased()
	{
		yield return new WaitForSeconds(4);
		if (this != null && this.Verify())
		{
			FloatingText.CreateDragonPowerUp(this);
		}
	}

	public delegate void DeathComponentAddedDelegate(DrawnObject drawnObj, Component_FilledWithDeath death);
	public struct IconOptions
	{
		public Component_NGUI_DrawnObjectIcon container;
		public RenderQueueModifierID renderQueueModifier;
		public SortOrderTransferTypeID sortOrderRemapType;
		public bool anchorToBottomOfBounds;
		public bool removeParticleSystems;
		public bool changeSortingLayer;
	}

    private static GameObject s_dropTargetHighlight = null;
	private static DrawnObject s_dropTargetMostRecentTarget = null;
	/// <summary>
	/// Coroutine: waits the double-tap timeout, then opens the tome dialog named by the
	/// definition's OnCreatedDialogID.
	/// </summary>
	IEnumerator ShowDragonTomeOnNewObjectCreated()
	{
		yield return new WaitForSeconds(k_secondsTimeoutAfterTapToActivateBeforeDoubleTapSendsDragon);

		TomeTip.ShowDialog(Definition.OnCreatedDialogID);
	}
}
