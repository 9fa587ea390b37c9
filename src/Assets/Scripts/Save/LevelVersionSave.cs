using BrataRen.MergeDragons;

public class SyncData_LevelVersion : GGSyncObject
{
	public enum Keys
	{
		/// <summary>
		/// This key is stored as id 0.
		/// </summary>
		Version
	}
}

public class SaveData_LevelVersion : IBinarySerialization, ISyncObject
{
	// Format 1:
	public int version;
	// END

	// constructor
	public SaveData_LevelVersion() { }

	public GGSyncObject Export()
	{
		GGSyncObject syncData = new GGSyncObject();
		syncData.SetValue((int)SyncData_LevelVersion.Keys.Version, version);

		return syncData;
	}

	public void Import(GGSyncObject syncData)
	{
		version = syncData.GetInt((int)SyncData_LevelVersion.Keys.Version);
	}

	public void Write(GGBinaryWriter w) { }

	/// <summary>
	/// Called by a constructor to populate the instance values.
	/// </summary>
	/// <param name="r">Reader that gives you access to the raw bytes.</param>
	public void Read(GGBinaryReader r)
	{
		int fmt = r.Read<int>();			// Read an int -> parse fmt

		// Formats below 5 carry no version, so it stays at 0 on a new instance.
		if (fmt >= 5)
		{
			version = r.Read<int>();
		}
	}
}
