/*
 * Holds pending loot as two lists, plain prefab names and saved state for objects that must keep
 * their own data, and treats them as one sequence with prefab names first. Every name-based
 * AddLoot path except the LootTable overload funnels into AddLoot(string), which moves definitions
 * flagged DisallowAsPrefabLoot into instance loot. The drop methods take the first entry, remove
 * it and create a DrawnObject from it, while the query methods look up definitions by prefab name.
 * GetSaveDataObject and InitFromSaveData convert to and from SaveData_LootBundle.
 */
using System.Collections.Generic;

public class LootBundle {
  public List<string> PrefabLoot = new List<string>();
  public List<SaveData_DrawnObject> InstanceLoot = new List<SaveData_DrawnObject>();
  public bool IsLevelReward;

  public LootBundle() {
  }

  public LootBundle(SaveData_LootBundle data) {
    InitFromSaveData(data);
  }

  public int Count { get { return PrefabLoot.Count + InstanceLoot.Count; } }
  public bool HasLoot { get { return HasPrefabLoot || HasInstanceLoot; } }
  public bool HasPrefabLoot { get { return PrefabLoot.Count > 0; } }
  public bool HasInstanceLoot { get { return InstanceLoot.Count > 0; } }

  public void AddLoot(string lootItemPrefabName) {
    MatchObjectDefinition objectDef;
    // Names without a definition, or whose definition allows prefab loot, stay as plain names;
    // flagged ones are turned into fresh save data so they are stored as instance loot.
    if (MatchObjectDefinition.Definitions.TryGetValue(lootItemPrefabName, out objectDef) && objectDef.DisallowAsPrefabLoot) {
      SaveData_DrawnObject bundleSaveData = DrawnObject.Create_SaveData(objectDef);
      AddLoot(bundleSaveData);
    }
    else {
      PrefabLoot.Add(lootItemPrefabName);
    }
  }

  public void AddLoot(string lootItemPrefabName, int count) {
    for (int i = 0; i < count; i++) {
      AddLoot(lootItemPrefabName);
    }
  }

  /// <summary>
  /// Prefab names are re-added one by one so the DisallowAsPrefabLoot rule applies; instance
  /// entries are appended as the same object references, and the source bundle is left unchanged.
  /// </summary>
  public void AddLoot(LootBundle bundle) {
    if (bundle.PrefabLoot.Count > 0) {
      foreach (string prefabLoot in bundle.PrefabLoot) {
        AddLoot(prefabLoot);
      }
    }
    if (bundle.InstanceLoot.Count > 0) {
      InstanceLoot.AddRange(bundle.InstanceLoot);
    }
  }

  public void AddLoot(LootListDefinition lootList) {
    foreach (ItemAmountPair pair in lootList.Items) {
      // Empty item IDs are reported and skipped; the remaining pairs are still added.
      if (string.IsNullOrEmpty(pair.ItemID)) {
        GuiManager.ErrorMessage("Error trying to add loot from LootListDefinition into a LootBundle.");
        continue;
      }
      AddLoot(pair.ItemID, pair.Count);
    }
  }

  public void AddLoot(List<SaveData_DrawnObject> drawnObjsSaveData) {
    if (drawnObjsSaveData != null && drawnObjsSaveData.Count > 0) {
      InstanceLoot.AddRange(drawnObjsSaveData);
    }
  }

  public void AddLoot(SaveData_DrawnObject drawnObjsSaveData) {
    if (drawnObjsSaveData == null) {
      GuiManager.ErrorMessage("LootBundle::AddLoot() got passed a solo SaveData_DrawnObject that is null.");
      return;
    }
    InstanceLoot.Add(drawnObjsSaveData);
  }

  /// <summary>
  /// Drops go straight into PrefabLoot without the DisallowAsPrefabLoot check that AddLoot(string)
  /// applies.
  /// </summary>
  public void AddLoot(LootTable lootTable, int numDropsToAdd) {
    for (int i = 0; i < numDropsToAdd; i++) {
      PrefabLoot.Add(lootTable.DropPrefab());
    }
  }

  public string GetPrefabAtIndex(int index) {
    // Out-of-range indexes are reported and fall back to 0.
    if (index < 0 || index >= Count) {
      int maxIndex = Count - 1;
      GuiManager.ErrorMessage("Index out of range in LootBundle.GetPrefabAtIndex() with index: " + index + " when max index allowed is " + maxIndex);
      index = 0;
    }
    // Indexes run through PrefabLoot first, then InstanceLoot: with 2 prefab names and 3
    // instances, index 3 maps to InstanceLoot[1].
    if (index < PrefabLoot.Count) {
      return PrefabLoot[index];
    } else {
      string instanceLootPrefab = InstanceLoot[index - PrefabLoot.Count].m_prefabName;
      return instanceLootPrefab;
    }
  }

  /// <summary>
  /// Names with no definition add nothing to the sum.
  /// </summary>
  public int GetItemLevelSumOfLoot() {
    int item_level_sum_of_loot = 0;
    //Add up item levels
    foreach (string prefab_Name in PrefabLoot) {
      MatchObjectDefinition objectDef;
      if (MatchObjectDefinition.Definitions.TryGetValue(prefab_Name, out objectDef)) {
        item_level_sum_of_loot += objectDef.ItemLevel;
      }
    }
    foreach (var instObj in InstanceLoot) {
      MatchObjectDefinition objectDef;
      if (MatchObjectDefinition.Definitions.TryGetValue(instObj.m_prefabName, out objectDef)) {
        item_level_sum_of_loot += objectDef.ItemLevel;
      }
    }

    return item_level_sum_of_loot;
  }

  public void Clear() {
    PrefabLoot.Clear();
    InstanceLoot.Clear();
  }

  public DrawnObject TryDrop_CheckFreeCells() {
    string dropped_Prefab_Name = null;
    SaveData_DrawnObject dropped_Save_Drawn_Object = null;

    // Prefab loot is always tried before instance loot; each check that returns null does so
    // before anything is removed, so the bundle stays unchanged.
    if (HasPrefabLoot) {
      dropped_Prefab_Name = PrefabLoot[0];

      if (DrawnObject.ShouldSpawnIntoLootOrb(dropped_Prefab_Name)) {
        return null;
      }

      // Do not drop if too full
      if (Singleton<Board>.Instance.BoardTooFullFor(dropped_Prefab_Name)) {
        return null;
      }
    }
    else if (HasInstanceLoot) {
      dropped_Save_Drawn_Object = InstanceLoot[0];

      if (DrawnObject.ShouldSpawnIntoLootOrb(dropped_Save_Drawn_Object.m_prefabName)) {
        return null;
      }

      // Do not drop if too full
      if (Singleton<Board>.Instance.BoardTooFullFor(dropped_Save_Drawn_Object.m_prefabName)) {
        return null;
      }
    }
    else {
      return null;
    }

    if (!string.IsNullOrEmpty(dropped_Prefab_Name)) {
      // List.Remove drops the first equal entry, which is the one read from index 0.
      PrefabLoot.Remove(dropped_Prefab_Name);
      return DrawnObject.Create(dropped_Prefab_Name, null);
    } else if (dropped_Save_Drawn_Object != null) {
      InstanceLoot.Remove(dropped_Save_Drawn_Object);
      DrawnObject obj = DrawnObject.LoadFromSave_Entity(dropped_Save_Drawn_Object);
      return obj;
    }

    return null;
  }

  /// <summary>
  /// Unlike TryDrop_CheckFreeCells, this skips the loot-orb and board-space checks and never drops
  /// instance loot; it returns null once PrefabLoot is empty.
  /// </summary>
  public DrawnObject DropPrefabLoot() {
    string dropped_Prefab_Name = null;

    if (HasPrefabLoot) {
      dropped_Prefab_Name = PrefabLoot[0];
    } else {
      return null;
    }

    if (!string.IsNullOrEmpty(dropped_Prefab_Name)) {
      PrefabLoot.Remove(dropped_Prefab_Name);
      return DrawnObject.Create(dropped_Prefab_Name, null);
    } 

    return null;
  }

  public int GetSellValueOfLoot() {
    int sum = 0;
    foreach (string prefab in PrefabLoot) {
      if (prefab == null || !MatchObjectDefinition.Definitions.ContainsKey(prefab)) {
        continue;
      }
      MatchObjectDefinition def = MatchObjectDefinition.Definitions[prefab];
      // Coin items count their strength truncated to int; others count their sell value for the
      // current event-area state. Unknown or null names are skipped.
      if (def.Categories != null
        && def.Categories.Contains(CategoryID.Coins)) {
        //This is for the event segment rewards(Tier_1_ Coin Markers)
        sum += (int)def.GetStrength();
      }
      else {
        sum += def.GetSellValue(Game.InAnEventArea);
      }
    }

    foreach (var instObj in InstanceLoot) {
      if (instObj == null || instObj.Definition == null) {
        continue;
      }

      if (instObj.Definition.Categories != null
        && instObj.Definition.Categories.Contains(CategoryID.Coins)) {
        //This is for the event segment rewards(Tier_1_ Coin Markers)
        sum += (int)instObj.Definition.GetStrength();
      }
      else {
        sum += instObj.Definition.GetSellValue(Game.InAnEventArea);
      }
    }
    return sum;
  }

  /// <summary>
  /// Returns the first nest definition at item level 6, searching prefab names before instance
  /// loot, or null if there is none.
  /// </summary>
  public MatchObjectDefinition CheckContentsFor_Tier2Nest_AndGetDef() {
    MatchObjectDefinition def;
    foreach (string prefab in PrefabLoot) {
      if (MatchObjectDefinition.Definitions.TryGetValue(prefab, out def) && def.HasCategory(CategoryID.Nests) && def.ItemLevel == 6) {
        return def;
      }
    }
    foreach (var instObj in InstanceLoot) {
      if (instObj.Definition.HasCategory(CategoryID.Nests) && instObj.Definition.ItemLevel == 6) {
        return instObj.Definition;
      }
    }
    return null;
  }

  public bool CheckContentsFor_Tier2Nest() {
    return (null != CheckContentsFor_Tier2Nest_AndGetDef());
  }

  /// <summary>
  /// Same search order as the nest check, matching any definition with the given category.
  /// </summary>
  public MatchObjectDefinition CheckContentsFor_Category_AndGetDef(CategoryID category) {
    MatchObjectDefinition def;
    foreach (string prefab in PrefabLoot) {
      if (MatchObjectDefinition.Definitions.TryGetValue(prefab, out def) && def.HasCategory(category)) {
        return def;
      }
    }
    foreach (var instObj in InstanceLoot) {
      if (instObj.Definition.HasCategory(category)) {
        return instObj.Definition;
      }
    }
    return null;
  }

  public bool CheckContentsFor_Category(CategoryID category) {
    return (null != CheckContentsFor_Category_AndGetDef(category));
  }

  public SaveData_LootBundle GetSaveDataObject() {
    SaveData_LootBundle data = new SaveData_LootBundle();

    data.m_lootPrefabNames = GetLootListPrefabNames();
    // This stores the live InstanceLoot list itself, so later changes to the bundle show up in the
    // save data object, while prefab names are copied into a new list.
    data.m_instanceLoot = InstanceLoot;

    return data;
  }

  /// <summary>
  /// Appends to whatever the bundle already holds rather than replacing it; names pass through
  /// AddLoot(string), so a name whose definition is now flagged DisallowAsPrefabLoot loads as
  /// instance loot, and a null instance list is ignored.
  /// </summary>
  public void InitFromSaveData(SaveData_LootBundle data) {
    List<string> loot_list_prefab_names = data.m_lootPrefabNames;
    foreach (string loot_prefab_name in loot_list_prefab_names) {
      AddLoot(loot_prefab_name);
    }

    AddLoot(data.m_instanceLoot);
  }
  
  private List<string> GetLootListPrefabNames() {
    List<string> loot_list_prefab_names = new List<string>();
    foreach (string prefabLoot in PrefabLoot) {
      loot_list_prefab_names.Add(prefabLoot);
    }
    return loot_list_prefab_names;
  }
}
