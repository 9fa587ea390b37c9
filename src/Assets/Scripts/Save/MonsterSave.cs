/*
 * Saves one monster's home and current level IDs, its work capacity, its name and an optional
 * carried drawn object, in binary or sync form. m_exists_carryObject marks whether the carried
 * object is present and decides whether it is written and read.
 */
using BrataRen.MergeDragons;

public class SyncData_Monster : GGSyncObject
{
	public enum Keys
	{
		HomeLevelID,
		CurrentLevelID,
		CarryObject,
		WorkCapacityLeft,
		Name
	}
}

public class SaveData_Monster : ISyncObject
{
	public const int Format = 2;

	public string			m_homeLevelID			= string.Empty;
	public string			m_currentLevelID		= string.Empty;
	public bool				m_exists_carryObject;
	public SaveData_DrawnObject	m_carryObject;
	public int				m_workCapacityLeft;
	public string			m_name					= string.Empty;

	public SaveData_Monster() { }
	public SaveData_Monster(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_Monster(SyncData_Monster syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		GGSyncObject sync = new GGSyncObject();

		sync.SetValue((int)SyncData_Monster.Keys.HomeLevelID, m_homeLevelID);
		sync.SetValue((int)SyncData_Monster.Keys.CurrentLevelID, m_currentLevelID);
		if (m_exists_carryObject && m_carryObject != null)
		{
			sync.SetValue((int)SyncData_Monster.Keys.CarryObject, m_carryObject.Export());
		}
		else
		{
			// Without a carried object the key is set to null, which Import rejects, so a new
			// instance importing it keeps the flag false.
			sync.SetValue((int)SyncData_Monster.Keys.CarryObject, null);
		}
		sync.SetValue((int)SyncData_Monster.Keys.WorkCapacityLeft, m_workCapacityLeft);
		sync.SetValue((int)SyncData_Monster.Keys.Name, m_name);

		return sync;
	}

	public void Import(GGSyncObject syncData)
	{
		m_homeLevelID = syncData.GetString((int)SyncData_Monster.Keys.HomeLevelID);
		m_currentLevelID = syncData.GetString((int)SyncData_Monster.Keys.CurrentLevelID);
		SyncData_DrawnObject carryObjectSync;
		// The carried object counts only when the key exists and holds a non-null, non-empty
		// record; otherwise both carry fields are left unchanged.
		if (syncData.TryGetSyncObject((int)SyncData_Monster.Keys.CarryObject, out carryObjectSync) && carryObjectSync != null && !carryObjectSync.IsEmpty())
		{
			m_exists_carryObject = true;
			m_carryObject = new SaveData_DrawnObject(carryObjectSync);
		}
		m_workCapacityLeft = syncData.GetInt((int)SyncData_Monster.Keys.WorkCapacityLeft);
		m_name = syncData.GetString((int)SyncData_Monster.Keys.Name);
	}

	/// <summary>
	/// True only for a non-empty home ID equal to the current ID; two empty IDs give false, and two
	/// "Level_Home" IDs give true.
	/// </summary>
	public bool IsAtHome { get { return (m_homeLevelID != string.Empty && m_homeLevelID == m_currentLevelID); } }

	public void SetHomeAndCurrentIDsToBaseCamp()
	{
		m_homeLevelID = "Level_Home";
		m_currentLevelID = "Level_Home";
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);
		w.Write(m_homeLevelID);
		w.Write(m_currentLevelID);
		w.Write(m_exists_carryObject);
		if (m_exists_carryObject)
		{
			m_carryObject.Write(w);
		}
		w.Write(m_workCapacityLeft);
		w.Write(m_name);
	}

	public void Read(GGBinaryReader r)
	{
		int fmt = r.Read<int>();

		if (fmt >= 1)
		{
			m_homeLevelID = r.Read<string>();
			m_currentLevelID = r.Read<string>();
			m_exists_carryObject = r.Read<bool>();
			if (m_exists_carryObject)
			{
				m_carryObject = new SaveData_DrawnObject(r);
			}
			m_workCapacityLeft = r.Read<int>();
		}

		// Format 1 streams carry no name, so m_name stays at its empty-string initializer.
		if (fmt >= 2)
		{
			m_name = r.Read<string>();
		}
	}
}
