/*
 * Stores a camera position and orthographic size, exported to a sync object with the position
 * wrapped as SyncData_Vector3, and written in binary as format, position, size.
 */
using BrataRen.MergeDragons;

public class SaveData_Camera : ISyncObject
{
	public const int Format = 1;

	public UnityEngine.Vector3 m_position;
	public float m_orthographicSize;

	public SaveData_Camera() { }

	public SaveData_Camera(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_Camera(SyncData_Camera syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		GGSyncObject ret = new GGSyncObject();

		ret.SetValue(SyncData_Camera.Keys.Position, SyncData_Vector3.Migrate(m_position));
		ret.SetValue(SyncData_Camera.Keys.OrthographicSize, m_orthographicSize);

		return ret;
	}

	public void Import(GGSyncObject syncData)
	{
		// The position comes back through the same SyncData_Vector3 type that Export stores, then
		// is turned back into a Vector3.
		SyncData_Vector3 pos = syncData.GetSyncObject<SyncData_Vector3>(SyncData_Camera.Keys.Position);
		m_position = pos.ToVector3();
		m_orthographicSize = syncData.GetFloat(SyncData_Camera.Keys.OrthographicSize);
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);

		w.Write(m_position);
		w.Write(m_orthographicSize);
	}

	public void Read(GGBinaryReader r)
	{
		int version = r.Read<int>();

		if (version >= 1)
		{
			m_position = r.Read<UnityEngine.Vector3>();
			m_orthographicSize = r.Read<float>();
		} else
		{
			// A version below 1 keeps the current field values and only reports the error.
			GuiManager.ErrorMessage("Unsupported save format (" + version + ") when loading: " + this);
		}
	}
}
