/*
 * Saves the world map camera and the most recent level ID, either as a format-prefixed binary
 * record or as a GGSyncObject keyed by SyncData_WorldMap.Keys.
 */
using BrataRen.MergeDragons;

public class SyncData_WorldMap : GGSyncObject
{
	public enum Keys
	{
		Camera,
		MostRecentLevel,
		LevelMetadata
	}
}

public class SaveData_Map_World : IBinarySerialization, ISyncObject
{
	public const int Format = 1;

	public SaveData_Camera m_cameraData;
	public string m_mostRecentLevelID;

	public SaveData_Map_World() { }
	public SaveData_Map_World(GGBinaryReader r)
	{
		Read(r);
	}

	public GGSyncObject Export()
	{
		SyncData_WorldMap sync = new SyncData_WorldMap();
		if (m_cameraData != null) sync.SetValue((int)SyncData_WorldMap.Keys.Camera, m_cameraData.Export());
		sync.SetValue((int)SyncData_WorldMap.Keys.MostRecentLevel, m_mostRecentLevelID);
		return sync;
	}

	/// <summary>
	/// A missing camera key leaves m_cameraData unchanged, which is null on a new instance.
	/// </summary>
	public void Import(GGSyncObject syncData)
	{
		SyncData_Camera camSync;
		if (syncData.TryGetSyncObject((int)SyncData_WorldMap.Keys.Camera, out camSync))
		{
			m_cameraData = new SaveData_Camera(camSync);
		}

		m_mostRecentLevelID = syncData.GetString((int)SyncData_WorldMap.Keys.MostRecentLevel);
	}

	/// <summary>
	/// Writes the format, the camera, then the level ID, which is the order Read consumes them.
	/// </summary>
	public void Write(GGBinaryWriter w)
	{
		w.Write(SaveData_Map_World.Format);
		m_cameraData.Write(w);
		w.Write(m_mostRecentLevelID);
	}

	public void Read(GGBinaryReader r)
	{
		int fmt = r.Read<int>();
		if (fmt >= 1)
		{
			m_cameraData = new SaveData_Camera(r);
			m_mostRecentLevelID = r.Read<string>();
		}
	}
}
