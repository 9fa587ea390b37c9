/*
 * Stores an in-progress build: target prefab name, remaining time as a nested SaveData_Timer, and
 * a speed-up cost, converted to a keyed sync object and to a binary record of format, name, timer
 * record, cost.
 */
using BrataRen.MergeDragons;

using UnityEngine.Assertions;

// sync data

public class SyncData_Constructible : GGSyncObject
{
    public enum Keys
    {
		TargetPrefabName,
		TimeLeft,
		SpeedUpCost
    }
}

// save data
public class SaveData_Constructible : ISyncObject
{
	public const int Format = 1;

	public string m_targetPrefabName;
	public SaveData_Timer m_timeLeft;
	public int m_speedUpCost;

	public SaveData_Constructible() {}

	public SaveData_Constructible(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_Constructible(SyncData_Constructible syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		GGSyncObject ret = new GGSyncObject();

		ret.SetValue(SyncData_Constructible.Keys.TargetPrefabName, m_targetPrefabName);

		// With no timer the TimeLeft key is left out entirely; Import then keeps whatever
		// m_timeLeft already held.
		if (m_timeLeft != null)
		{
			ret.SetValue(SyncData_Constructible.Keys.TimeLeft, m_timeLeft.Export());
		}

		ret.SetValue(SyncData_Constructible.Keys.SpeedUpCost, m_speedUpCost);


		return ret;
	}

	public void Import(GGSyncObject syncData)
	{
		m_targetPrefabName = syncData.GetString(SyncData_Constructible.Keys.TargetPrefabName);

		SyncData_Timer timer;

		if (syncData.TryGetSyncObject(SyncData_Constructible.Keys.TimeLeft, out timer))
		{
			m_timeLeft = new SaveData_Timer(timer);
		}

		m_speedUpCost = syncData.GetInt(SyncData_Constructible.Keys.SpeedUpCost);
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(Format);

		w.Write(m_targetPrefabName);
		m_timeLeft.Write(w);

		w.Write(m_speedUpCost);
	}

	public void Read(GGBinaryReader r)
	{
		int version = r.Read<int>();

		if (version >= 1)
		{
			m_targetPrefabName = r.Read<string>();
			// The timer reads its own record from the stream, so it must sit between the name and
			// the cost exactly where Write places it.
			m_timeLeft = new SaveData_Timer(r);
			m_speedUpCost = r.Read<int>();
		}
		else
		{
			GuiManager.ErrorMessage("Unsupported save format (" + version + ") when loading: " + this);
		}
	}
}
