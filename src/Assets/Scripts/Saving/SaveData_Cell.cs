/*
 * Describes one grid cell by its x and y index, an optional death component and, for keyhole
 * cells, unlock state plus fog group and key prefab names. Export/Import move it through a
 * SyncData_Cell, nesting the death data as its own sync object; Write/Read use a versioned binary
 * record where flags decide which optional blocks follow, so both sides must test the same flags
 * in the same order.
 */
using BrataRen.MergeDragons;

public class SyncData_Cell : GGSyncObject
{
	public enum Keys
	{
		XIndex,
		YIndex,
		Death,
		IsKeyhole,
		IsUnlocked,
		FogGroupID,
		KeyPrefabName
	}
}


public class SaveData_Cell : ISyncObject
{
	public const int Format = 2;

	public int m_xIndex;
	public int m_yIndex;
	public bool m_exists_deathComponent;
	public SaveData_DeathComponent m_deathSaveData;
	public bool m_isKeyhole;
	public bool m_isUnlocked;
	public string m_keyedFogGroupIdName;
	public string m_keyObjectPrefabName;

	public SaveData_Cell() { }

	public SaveData_Cell(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_Cell(SyncData_Cell syncData)
	{
		Import(syncData);
	}

	public string GUID
	{
		// Built from the two indices, e.g. x 3 and y -2 give "3_-2", so two cells with equal
		// indices share a GUID.
		get { return GetGuidForIndex(m_xIndex, m_yIndex); }
	}

	public static string GetGuidForIndex(int x, int y)
	{
		return string.Format("{0}_{1}", x, y);
	}


	public GGSyncObject Export()
	{
		GGSyncObject ret = new GGSyncObject();

		ret.SetValue(SyncData_Cell.Keys.XIndex, m_xIndex);
		ret.SetValue(SyncData_Cell.Keys.YIndex, m_yIndex);
		if (m_exists_deathComponent && m_deathSaveData != null){
			ret.SetValue(SyncData_Cell.Keys.Death, m_deathSaveData.Export());
		} else {
			GGSyncObject t = null;
			ret.SetValue(SyncData_Cell.Keys.Death, t);
		}

		ret.SetValue(SyncData_Cell.Keys.IsKeyhole, m_isKeyhole);
		ret.SetValue(SyncData_Cell.Keys.IsUnlocked, m_isUnlocked);
		ret.SetValue(SyncData_Cell.Keys.FogGroupID, m_keyedFogGroupIdName);
		ret.SetValue(SyncData_Cell.Keys.KeyPrefabName, m_keyObjectPrefabName);


		return ret;
	}

	public void Import(GGSyncObject syncData)
	{
		m_xIndex = syncData.GetInt(SyncData_Cell.Keys.XIndex);
		m_yIndex = syncData.GetInt(SyncData_Cell.Keys.YIndex);

		// Reset first so a reused object does not keep an earlier death component when the
		// incoming data has none.
		m_exists_deathComponent = false;
		m_deathSaveData = null;
		SyncData_DeathComponent syncDeath;
		if (syncData.TryGetSyncObject(SyncData_Cell.Keys.Death, out syncDeath))
		{
			if (syncDeath != null && syncDeath.GetCount() > 0){
				m_exists_deathComponent = true;
				m_deathSaveData = new SaveData_DeathComponent(syncDeath);
			}
		}

		m_isKeyhole = syncData.GetBool(SyncData_Cell.Keys.IsKeyhole);
		m_isUnlocked = syncData.GetBool(SyncData_Cell.Keys.IsUnlocked);
		m_keyedFogGroupIdName = syncData.GetString(SyncData_Cell.Keys.FogGroupID);
		m_keyObjectPrefabName = syncData.GetString(SyncData_Cell.Keys.KeyPrefabName);
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);

		w.Write(m_xIndex);
		w.Write(m_yIndex);

		w.Write(m_exists_deathComponent);
		if (m_exists_deathComponent)
		{
			m_deathSaveData.Write(w);
		}

		w.Write(m_isKeyhole);
		// The three keyhole fields are written only for keyholes; Read skips them on the same
		// flag.
		if(m_isKeyhole)
		{
			w.Write(m_isUnlocked);
			w.Write(m_keyedFogGroupIdName);
			w.Write(m_keyObjectPrefabName);
		}
	}

	public void Read(GGBinaryReader r)
	{
		int version = r.Read<int>();

		if (version >= 1)
		{
			m_xIndex = r.Read<int>();
			m_yIndex = r.Read<int>();

			m_exists_deathComponent = r.Read<bool>();
			if (m_exists_deathComponent)
			{
				m_deathSaveData = new SaveData_DeathComponent(r);
			}
		}

		if(version >= 2)
		{
			m_isKeyhole = r.Read<bool>();
			if (m_isKeyhole)
			{
				m_isUnlocked = r.Read<bool>();
				m_keyedFogGroupIdName = r.Read<string>();
				m_keyObjectPrefabName = r.Read<string>();
			}
		}
	}
}
