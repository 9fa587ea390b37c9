/*
 * Records which monsters are sleeping or relaxing at a home, by 64-bit guid, plus an optional
 * sleep appointment time stamp. The binary form writes counts followed by raw ulongs, while the
 * sync form converts each guid to a decimal string and stores those through
 * GGSyncUtils.SerializeList. The m_existsSleepAppt flag decides whether the appointment is written
 * and tells Read and Import whether one follows.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SyncData_MonsterHome : GGSyncObject
{
	public enum Keys
	{
		SleeperGuids,
		RelaxerGuids,

		SleepTimeAppointment
	}
}

public class SaveData_MonsterHome : ISyncObject
{
	public const int Format = 1;

	public List<ulong> m_sleeperGuids;
	public List<ulong> m_relaxerGuids;

	public bool m_existsSleepAppt;
	public SaveData_TimeStamp m_sleepTimeAppointment;

	public SaveData_MonsterHome() { }
	public SaveData_MonsterHome(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_MonsterHome(SyncData_MonsterHome syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		GGSyncObject sync = new GGSyncObject();

		// Null and empty lists both export an empty GGSyncObject, so the key is always present; a
		// non-empty list stores each guid as text, for example guid 42 becomes the string "42".
		if (m_sleeperGuids != null && m_sleeperGuids.Count > 0)
		{
			List<string> stringList = new List<string>();
			foreach (ulong slpr in m_sleeperGuids)
			{
				stringList.Add(slpr.ToString());
			}

			var sleepSync = GGSyncUtils.SerializeList(stringList);
			sync.SetValue((int)SyncData_MonsterHome.Keys.SleeperGuids, sleepSync);
		}
		else
		{
			sync.SetValue((int)SyncData_MonsterHome.Keys.SleeperGuids, new GGSyncObject());
		}

		if (m_relaxerGuids != null && m_relaxerGuids.Count > 0)
		{
			List<string> stringList = new List<string>();
			foreach (ulong rlxr in m_relaxerGuids)
			{
				stringList.Add(rlxr.ToString());
			}

			var relaxSync = GGSyncUtils.SerializeList(stringList);
			sync.SetValue((int)SyncData_MonsterHome.Keys.RelaxerGuids, relaxSync);
		}
		else
		{
			sync.SetValue((int)SyncData_MonsterHome.Keys.RelaxerGuids, new GGSyncObject());
		}

		// The appointment key is set only when the flag is on and the time stamp exists; Import
		// treats the key's presence as the flag.
		if (m_existsSleepAppt && m_sleepTimeAppointment != null)
		{
			sync.SetValue((int)SyncData_MonsterHome.Keys.SleepTimeAppointment, m_sleepTimeAppointment.Export());
		}

		return sync;
	}

	public void Import(GGSyncObject syncData)
	{
		// Strings that fail ulong.TryParse are logged and left out, so the rebuilt list can be
		// shorter than the stored one.
		List<string> sleepSync = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_MonsterHome.Keys.SleeperGuids);
		m_sleeperGuids = new List<ulong>();
		foreach(string l in sleepSync)
		{
			ulong ul;
			if (ulong.TryParse(l, out ul))
			{
				m_sleeperGuids.Add(ul);
			}
			else
			{
				UnityEngine.Debug.LogError("Failed to import sleeper guid: " + l);
			}
		}

		List<string> relaxSync = GGSyncUtils.TryDeserializeList<string>(syncData, (int)SyncData_MonsterHome.Keys.RelaxerGuids);
		m_relaxerGuids = new List<ulong>();
		foreach (string l in relaxSync)
		{
			ulong ul;
			if (ulong.TryParse(l, out ul))
			{
				m_relaxerGuids.Add(ul);
			}
			else
			{
				UnityEngine.Debug.LogError("Failed to import relaxer guid: " + l);
			}
		}

		SyncData_TimeStamp sleepTimeSync;
		m_existsSleepAppt = syncData.TryGetSyncObject((int)SyncData_MonsterHome.Keys.SleepTimeAppointment, out sleepTimeSync);
		if (m_existsSleepAppt)
		{
			m_sleepTimeAppointment = new SaveData_TimeStamp(sleepTimeSync);
		}
	}

	public void Write(GGBinaryWriter w)
	{
		w.Write(SaveData_MonsterHome.Format);

		// A null list is written as a count of zero, which Read turns into an empty list.
		int numSleepers = (m_sleeperGuids == null ? 0 : m_sleeperGuids.Count);
		w.Write(numSleepers);
		if (m_sleeperGuids != null)
		{
			foreach (var g in m_sleeperGuids)
			{
				w.Write(g);
			}
		}

		int numRelaxers = (m_relaxerGuids == null ? 0 : m_relaxerGuids.Count);
		w.Write(numRelaxers);
		if (m_relaxerGuids != null)
		{
			foreach (var g in m_relaxerGuids)
			{
				w.Write(g);
			}
		}

		w.Write(m_existsSleepAppt);
		if (m_existsSleepAppt)
		{
			m_sleepTimeAppointment.Write(w);
		}
	}

	/// <summary>
	/// The layout is format, sleeper count and guids, relaxer count and guids, appointment flag,
	/// then the time stamp if the flag is set. A format below 1 only reports an error and leaves
	/// the fields as they were.
	/// </summary>
	public void Read(GGBinaryReader r)
	{
		int fmt = r.Read<int>();

		if (fmt >= 1)
		{
			m_sleeperGuids = new List<ulong>();
			int numSleepers = r.Read<int>();
			for (int i = 0; i < numSleepers; ++i)
			{
				m_sleeperGuids.Add(r.Read<ulong>());
			}

			m_relaxerGuids = new List<ulong>();
			int numRelaxers = r.Read<int>();
			for (int i = 0; i < numRelaxers; ++i)
			{
				m_relaxerGuids.Add(r.Read<ulong>());
			}

			m_existsSleepAppt = r.Read<bool>();
			if (m_existsSleepAppt)
			{
				m_sleepTimeAppointment = new SaveData_TimeStamp(r);
			}
		}
		else
		{
			GuiManager.ErrorMessage("Unsupported save format (" + fmt + ") when loading: " + ToString());
		}
	}
}
