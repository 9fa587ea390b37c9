/*
 * Looks up a loot table by prefab name on first read and keeps any non-null result; a null lookup
 * is tried again on the next read.
 */
using UnityEngine;

public class LootTableRef
{
    private string _prefabName;
    private LootTable _lootTable;

    public LootTableRef(string prefabName)
    {
        _prefabName = prefabName;
    }

    public LootTable LootTable
    {
        get
        {
            if (_lootTable == null && !string.IsNullOrEmpty(_prefabName))
            {
                _lootTable = Globals.TryGetLoot(_prefabName);
            }

            return _lootTable;
        }
    }
}
