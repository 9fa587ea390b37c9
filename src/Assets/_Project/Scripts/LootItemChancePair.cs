/*
 * Describes one loot-table entry with a drop chance, which names either an object definition or
 * another loot table. Create sorts the entry into one of the two kinds, and TryDrop rolls the
 * chance. GetPrefabName or GetDefaultPrefab resolve the entry to a prefab name, going through the
 * sub-table when there is no definition ID.
 */
using System;
using BrataRen.MergeDragons;


public class LootItemChancePair {
  private LootTableRef _subLootTableRef;

  public string m_objectDefinitionID = string.Empty;
  private float m_dropChance;

  public LootTable m_subLootTable { get { return _subLootTableRef == null ? null : _subLootTableRef.LootTable; } }
  /// <summary>
  /// Entries whose definition has the DropTest category get their chance scaled by
  /// MergeDragonsAppConfig.LOCKED_CHEST_FREQUENCY_MULTIPLIER; all others, including sub-table
  /// entries whose ID stays empty, use the raw chance.
  /// </summary>
  public float DropChanceModifiedByABTest
  {
    get
    {
      if (m_objectDefinitionID != string.Empty && 
          MatchObjectDefinition.Definitions.ContainsKey(m_objectDefinitionID) &&
          MatchObjectDefinition.Definitions[m_objectDefinitionID].HasCategory(CategoryID.DropTest)) {
        return m_dropChance * MergeDragonsAppConfig.LOCKED_CHEST_FREQUENCY_MULTIPLIER;
      }
      return m_dropChance;
    }
  }

  private LootItemChancePair(string objectDefinitionID, float chance) {
    this.m_objectDefinitionID = objectDefinitionID;
    this.m_dropChance = chance;
  }

  /// <summary>
  /// The first argument is not stored, so m_objectDefinitionID keeps its empty initial value, and
  /// that empty value marks this as a sub-table entry.
  /// </summary>
  private LootItemChancePair(string nullDefId, float chance, string subLootTableName) {
    this._subLootTableRef = new LootTableRef(subLootTableName);
    this.m_dropChance = chance;
  }

  private string LootItemPrefabName {
    get {
      return m_objectDefinitionID;
    }
  }

  public static LootItemChancePair CreateGuaranteedDrop(string lootTableEntry) {
    return Create(lootTableEntry, 1f);
  }

  public static LootItemChancePair Create(string lootTableEntry, float chance) {
    if (LootTable.LootTables.ContainsKey(lootTableEntry)) {
      return new LootItemChancePair(null, chance, lootTableEntry);
    }
    // Entries with this prefix become sub-table references even when LootTables has no such key;
    // anything else is taken as a definition ID.
    if (lootTableEntry.StartsWith("#LevelLoot_")) {
      return new LootItemChancePair(null, chance, lootTableEntry);
    }
    return new LootItemChancePair(lootTableEntry, chance);
  }

  // returns true if chance succeeded
  public bool TryDrop() {
    return Globals.Chance(DropChanceModifiedByABTest);
  }

  /// <summary>
  /// Sub-table entries roll that table for a prefab, whereas GetDefaultPrefab asks the table for
  /// its default instead.
  /// </summary>
  public string GetPrefabName() {
    if (!string.IsNullOrEmpty(m_objectDefinitionID)) {
      return m_objectDefinitionID;
    } else if (m_subLootTable != null) {
      return m_subLootTable.DropPrefab();
    }

    GuiManager.ErrorMessage("LootItemChancePair had no prefab or sub loot table set. Both were null. In: " + ToString());
    return null;
  }

  public string GetDefaultPrefab() {
    if (!string.IsNullOrEmpty(LootItemPrefabName))
      return LootItemPrefabName;
    else if (m_subLootTable != null)
      return m_subLootTable.GetDefaultLootPrefab();

    GuiManager.ErrorMessage("LootItemChancePair had no prefab or sub loot table set. Both were null. In: " + ToString());
    return null;
  }

  public override string ToString() {
    string name = string.IsNullOrEmpty(LootItemPrefabName) ? (m_subLootTable == null ? string.Empty : m_subLootTable.ToString()) : LootItemPrefabName;
    return "(" + name + " @ " + this.DropChanceModifiedByABTest + ")";
  }
}
