/*
 * Holds a bundle of loot as prefab name strings plus full drawn-object records, and converts it to
 * a binary stream or a GGSyncObject. Export writes only the lists that are non-null, and Import
 * sets m_instanceLoot to null when its key yields no list.
 */
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons;

public class SyncData_LootBundle : GGSyncObject
{
	public enum Keys
	{
		LootPrefabNames,
		LootInstances
	}
}

public class SaveData_LootBundle : ISyncObject
{
	// IF YOU CHANGE THIS, HAVE YOU REMEMBERED TO CHECK IF IT'S BACK-COMPATIBLE?
	public const int Format = 2;

	public List<string> m_lootPrefabNames;
	public List<SaveData_DrawnObject> m_instanceLoot;

	public SaveData_LootBundle() { }
	public SaveData_LootBundle(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_LootBundle(SyncData_LootBundle syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		GGSyncObject sync = new GGSyncObject();
		if (m_lootPrefabNames != null) sync.SetValue((int)SyncData_LootBundle.Keys.LootPrefabNames, GGSyncUtils.SerializeList(m_lootPrefabNames));
		if (m_instanceLoot != null) sync.SetValue((int)SyncData_LootBundle.Keys.LootInstances, GGSyncUtils.SerializeSyncObjectList(m_instanceLoot));
		return sync;
	}

	public void Import(GGSyncObject syncData)
	{
		m_lootPrefabNames = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_LootBundle.Keys.LootPrefabNames);
		List<SyncData_DrawnObject> instanceLootSyncs = GGSyncUtils.TryDeserializeSyncObjectList<SyncData_DrawnObject>(syncData, (int)SyncData_LootBundle.Keys.LootInstances);
		if (instanceLootSyncs != null)
		{
			// Each sync record becomes a new SaveData_DrawnObject, in the order the list returns
			// them.
			m_instanceLoot = instanceLootSyncs.Select((s) => new SaveData_DrawnObject(s)).ToList() ?? new List<SaveData_DrawnObject>();
		}
		else
		{
			m_instanceLoot = null;
		}
	}

	/// <summary>
	/// Writes the format, the prefab name list, then a count followed by each drawn object, which
	/// is the order Read expects.
	/// </summary>
	public void Write(GGBinaryWriter w)
	{
		w.Write(SaveData_LootBundle.Format);

		w.Write(m_lootPrefabNames);

		w.Write(m_instanceLoot.Count);
		foreach (var loot in m_instanceLoot)
		{
			loot.Write(w);
		}
	}

	public void Read(GGBinaryReader r)
	{
		int fmt = r.Read<int>();
		if (fmt >= 1)
		{
			m_lootPrefabNames = r.ReadList<string>();
		}

		// Format 1 streams end after the name list, so the instance list is only read from format
		// 2.
		if (fmt >= 2)
		{
			int numLootInstances = r.Read<int>();
			m_instanceLoot = new List<SaveData_DrawnObject>();
			for (int i = 0; i < numLootInstances; ++i)
			{
				m_instanceLoot.Add(new SaveData_DrawnObject(r));
			}
		}
		else
		{
			m_instanceLoot = new List<SaveData_DrawnObject>();	// empty list to avoid null exceptions
		}
	}
}
