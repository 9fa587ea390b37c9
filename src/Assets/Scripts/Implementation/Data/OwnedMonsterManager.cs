using System.Collections.Generic;
using System.Linq;
using Fabric.Crashlytics;
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;

/// <summary>
/// Holds save data for monsters that have a home level, keyed by monster GUID. Every member except
/// Init and GetOwnedMonstersCount logs an error and does nothing when Init has not run.
/// </summary>
public static class OwnedMonsterManager
{
    private static SaveData_OwnedMonsters _loadedMonstersData;
    private const float k_unSummonTime = 5f;
    public static string SaveFileName { get { return k_file + ".txt"; } }
    public static string TempSaveFileName { get { return k_file + "_TEMP.txt"; } }
    public static string BackupSaveFileName { get { return k_file + "_BACKUP.txt"; } }
    private const string k_file = "_ownedMonsters";

    /// <summary>
    /// Initializes the class with the loaded data.
    /// </summary>
    /// <param name="data">Loaded save data</param>
    public static void Init(SaveData_OwnedMonsters data)
    {
        // Calling Init again only logs. The new data still replaces the old data.
        if (_loadedMonstersData != null)
        {
            Debug.LogError("[OwnedMonsters] Initializing OwnedMonsters when we already have loaded owned monsters data!");
        }

        // Null data and data with a null OwnedMonsters map are both replaced by a fresh default
        // object.
        if (data?.OwnedMonsters == null)
        {
            string reason = "[OwnedMonsters] Initialized OwnedMonsters with null data. This should only happen for a new user.";
            Debug.LogWarning(reason);
            Crashlytics.Log(reason);

            // Since the ownedMonsters data is null, this is probably a new user, so we'll just use the default data.
            _loadedMonstersData = new SaveData_OwnedMonsters();
        }
        else
        {
            _loadedMonstersData = data;
        }
    }

    /// <summary>
    /// Called when we want to save the data. There should be nothing adding, changing, or removing
    /// monster data after init is called early on during "fight scene" loading.
    /// </summary>
    /// <returns>The owned monsters save data.</returns>
    public static SaveData_OwnedMonsters GetSaveData()
    {
        // After logging and recording, the data is still returned, even when it is null.
        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            string reason = "[OwnedMonsters] Tried to get save data from OwnedMonsters, but loaded monster data is null!";
            Debug.LogError(reason);
            Globals.RecordException("NullOwnedMonsters", reason);
        }

        return _loadedMonstersData;
    }
    
    /// <summary>
    /// Adds the monster to the owned monster list if it isn't there yet.
    /// </summary>
    private static void TryAddMonster(Monster monster)
    {
        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            Debug.LogError("[OwnedMonsters] Tried to add monster before initializing: " + monster.Definition.PrefabName);
            return;
        }
        
        // An entry that already exists is left alone here. UpdateMonsterData overwrites it right
        // after.
        if (_loadedMonstersData.OwnedMonsters.ContainsKey(monster.GUID))
            return;

        var monsterData = monster.GetSaveDataObject();
        _loadedMonstersData.OwnedMonsters.Add(monster.GUID, monsterData);
    }

    /// <summary>
    /// Only removes the monster if it can save. This is safe to call any time (it won't break if the
    /// monster isn't there).
    /// </summary>
    public static void TryRemoveMonster(Monster monster)
    {
        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            Debug.LogError("[OwnedMonsters] Tried to remove monster before initializing: " + monster.Definition.PrefabName);
            return;
        }
        
        if (!_loadedMonstersData.OwnedMonsters.ContainsKey(monster.GUID))
            return;

        _loadedMonstersData.OwnedMonsters.Remove(monster.GUID);
    }

    /// <summary>
    /// Finds all monster data in the loaded owned monsters data where the currentLevelID matches
    /// currentLevelID in the paramters.
    /// </summary>
    /// <param name="currentLevelID">Level ID to match fo</param>
    /// <returns>A list of monster data for monsters found in the current level</returns>
    public static List<SaveData_DrawnObject> GetMonstersWithCurrentLevel(string currentLevelID)
    {
        var matchingMonstersList = new List<SaveData_DrawnObject>();

        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            Debug.LogError("[OwnedMonsters] Tried to get monster before initializing: " + currentLevelID);
            return matchingMonstersList;
        }

        var valueCollection = _loadedMonstersData.OwnedMonsters.Values;
        foreach (var value in valueCollection)
        {
            if (value == null || value.m_monsterData == null)
                continue;

            if (value.m_monsterData.m_currentLevelID != currentLevelID)
                continue;

            matchingMonstersList.Add(value);
        }

        return matchingMonstersList;
    }

    /// <summary>
    /// Looks for the monster in the ownedMonsterData (loaded when loading monsters in
    /// LevelManager.finishLoading) and updates it, or adds it if we can't find it and it should be
    /// saved. If we shouldn't be saving the monster, it gets removed if found.
    /// </summary>
    /// <param name="monsterToUpdate">Monster to update</param>
    public static void UpdateMonsterData(Monster monsterToUpdate)
    {
        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            Debug.LogError("[OwnedMonsters] Tried to update monster before initializing: " + monsterToUpdate);
            return;
        }

        if (MonsterBelongsInOwnedList(monsterToUpdate))
        {
            TryAddMonster(monsterToUpdate);
            // This always writes a fresh snapshot, so a newly added monster has GetSaveDataObject
            // called twice.
            _loadedMonstersData.OwnedMonsters[monsterToUpdate.GUID] = monsterToUpdate.GetSaveDataObject();
        }
        else
        {
            // Monsters that no longer save, or that have no home level, leave the owned list.
            TryRemoveMonster(monsterToUpdate);
        }
    }

    /// <summary>
    /// Updates all the owned monsters in the data loaded at the begging of the level. Works the same
    /// as UpdateMonsterData(Monster)
    /// </summary>
    public static void UpdateAllOwnedMonsterDataFromCurrentLevel()
    {
        foreach (var monster in Monster.Monsters)
        {
            UpdateMonsterData(monster);
        }
    }

    /*
     * Used when we move a monster away from it's home.
     */

    private static bool MonsterBelongsInOwnedList(Monster monster)
    {
        // Together with ShouldSaveMonsterToNormalLevelFile, this splits saveable monsters. Those
        // with a home level go to the owned list. Those with only a current level go to the level
        // file. Those with neither go to neither.
        if (!monster.ShouldSave())
            return false;
        if (monster.m_homeLevelID == string.Empty)
            return false;

        return true;
    }

    public static bool ShouldSaveMonsterToNormalLevelFile(Monster monster)
    {
        if (!monster.ShouldSave()) return false;
        if (monster.m_homeLevelID != string.Empty) return false;
        if (monster.m_currentLevelID == string.Empty) return false;
        return true;
    }
    
    /// <summary>
    /// Returns first monster of type in home area. This will prefer returning a monster that isn't carrying
    /// something first, but will return a carrying monster if that fails. Can return null.
    /// </summary>
    public static SaveData_DrawnObject GetMonsterOfTypeFromHomeArea(MonsterTypeID type, bool allowMonstersThatAreCarryingSomething)
    {
        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            Debug.LogError("[OwnedMonsters] Tried to get monster from home area before initializing: " + type);
            return null;
        }

        // Example: with 5 entries and start 3, the first pass checks indices 3 and 4, and the
        // second pass checks 0 to 3. With no entries, both loops do nothing and the method returns
        // null.
        var startingIndex = Globals.RandomInt(0, _loadedMonstersData.OwnedMonsters.Count - 1);
        SaveData_DrawnObject monsterDataToReturn = null;
        var index = -1;
        // Both passes rely on the map listing entries in the same order.
        foreach (var monsterData in _loadedMonstersData.OwnedMonsters)
        {
            index += 1;

            // Keep looping until we get to a monster that is at home and of type
            if (index < startingIndex)
                continue;

            if (!IsMonsterAtIndexOfTypeAndAtHome(index, type, monsterData.Value))
                continue;

            // If we only want monsters without carries, keep going
            if (!allowMonstersThatAreCarryingSomething && monsterData.Value.m_monsterData.m_exists_carryObject)
                continue;

            monsterDataToReturn = monsterData.Value;
            break;
        }

        // Handle the case where there are monsters at the bottom of the list, but we may have
        // started at the end of list, and missed them.
        if (monsterDataToReturn == null)
        {
            index = -1;
            foreach (var monsterData in _loadedMonstersData.OwnedMonsters)
            {
                index += 1;

                // Give up once we reach where we started
                if (index > startingIndex)
                    break;

                if (!IsMonsterAtIndexOfTypeAndAtHome(index, type, monsterData.Value))
                    continue;

                // If we only want monsters without carries, keep going
                if (!allowMonstersThatAreCarryingSomething && monsterData.Value.m_monsterData.m_exists_carryObject)
                    continue;

                monsterDataToReturn = monsterData.Value;
                break;
            }
        }

        return monsterDataToReturn;
    }

    /// <summary>
    /// Helper used by GetMonsterOfTypeFromHomeArea.
    /// </summary>
    private static bool IsMonsterAtIndexOfTypeAndAtHome(int index, MonsterTypeID type, SaveData_DrawnObject objData)
    {
        if (objData.m_monsterData.IsAtHome)
        {
            // A prefab whose definition is not a MonsterDefinition gives null, so it never
            // matches. RANDOM matches any monster type.
            var definition = MatchObjectDefinition.Definitions[objData.m_prefabName] as MonsterDefinition;
            if (definition != null)
            {
                if (type == MonsterTypeID.RANDOM || definition.MonsterType == type)
                {
                    return true;
                }
            }
        }

        return false;
    }
    
    /// <summary>
    /// Sends the monster back to it's home level.
    /// </summary>
    /// <param name="monster">Monster to return home</param>
    public static void UnSummon(Monster monster)
    {
        if (_loadedMonstersData?.OwnedMonsters == null)
        {
            Debug.LogError("[OwnedMonsters] Tried to unsummon monster before initializing");
            return;
        }
        
        // The current level is set on both the live monster and its stored data before saving, so
        // the saved file already shows it at home.
        monster.m_currentLevelID = monster.m_homeLevelID;
        var saveDataObject = _loadedMonstersData.OwnedMonsters[monster.GUID];
        saveDataObject.m_monsterData.m_currentLevelID = monster.m_homeLevelID;
        _loadedMonstersData.OwnedMonsters[monster.GUID] = saveDataObject;
        // Saving happens before the effects and before the monster dies or is destroyed.
        GGSaveLoad.SaveMonsters(_loadedMonstersData);
        var fx = Globals.CreateFromPrefabAt("ParticleRoot_UnSummon", monster.transform.position);
        Singleton<AudioManager>.Instance.PlayAt(Singleton<AudioManager>.Instance.SFX_UnSummonDragon, monster.transform.position);
        FloatingText.CreateInfoText(ScriptLocalization.Script.Info_ReturningToCamp, InfoTextColorID.Green, monster);
        DrawnObject.CreateMatchParticlesFor(monster);
        // If the monster cannot enter the dying state, it is destroyed at once instead of waiting
        // k_unSummonTime.
        bool didSetToDying = monster.TrySetToSetToDying(DeathReasonID.UnSummoned, false, k_unSummonTime);
        if (!didSetToDying)
        {
            monster.DestroyDrawnObject(DeathReasonID.UnSummoned);
        }
    }

    public static int GetOwnedMonstersCount()
    {
        // Returns 0 before Init and logs no error.
        return _loadedMonstersData?.OwnedMonsters?.Count ?? 0;
    }
}
