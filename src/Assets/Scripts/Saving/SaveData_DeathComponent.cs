/*
 * Captures a dead object's state: its level, target and maximum hit points, revival points and a
 * revival multiplier. Export/Import map the five values one-to-one onto SyncData_DeathComponent
 * keys; Write/Read store a format number followed by the same five values in fixed order.
 * SaveData_Cell embeds this record inline in its own binary stream and as a nested sync object.
 */
using BrataRen.MergeDragons;

using UnityEngine.Assertions;

// sync data
public class SyncData_DeathComponent : GGSyncObject
{
    public enum Keys
    {
		DeadLevel,
		HpTarget,
		HpMax,
		RevivalPoints,
		RevivalMultiplier,
    }
}




// save data
public class SaveData_DeathComponent : ISyncObject
{
	public const int Format = 1;

	public int m_deadLevel;
	public int m_HP_Target;
	public int m_maxHP;
	public int m_revivalPoints;
	public float m_revivalPointsMultiplier;

	public SaveData_DeathComponent() { }

	public SaveData_DeathComponent(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_DeathComponent(SyncData_DeathComponent syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		GGSyncObject ret = new GGSyncObject();

		ret.SetValue(SyncData_DeathComponent.Keys.DeadLevel, m_deadLevel);
		ret.SetValue(SyncData_DeathComponent.Keys.HpTarget, m_HP_Target);
		ret.SetValue(SyncData_DeathComponent.Keys.HpMax, m_maxHP);
		ret.SetValue(SyncData_DeathComponent.Keys.RevivalPoints, m_revivalPoints);
		ret.SetValue(SyncData_DeathComponent.Keys.RevivalMultiplier, m_revivalPointsMultiplier);

		return ret;
	}

	public void Import(GGSyncObject syncData)
	{
		m_deadLevel = syncData.GetInt(SyncData_DeathComponent.Keys.DeadLevel);
		m_HP_Target = syncData.GetInt(SyncData_DeathComponent.Keys.HpTarget);
		m_maxHP = syncData.GetInt(SyncData_DeathComponent.Keys.HpMax);
		m_revivalPoints = syncData.GetInt(SyncData_DeathComponent.Keys.RevivalPoints);
		m_revivalPointsMultiplier = syncData.GetFloat(SyncData_DeathComponent.Keys.RevivalMultiplier);
	}

	public void Write(GGBinaryWriter w)
	{
		// The format number comes first so Read can check it before touching the five values.
		w.Write(Format);

		w.Write(m_deadLevel);
		w.Write(m_HP_Target);
		w.Write(m_maxHP);
		w.Write(m_revivalPoints);
		w.Write(m_revivalPointsMultiplier);
	}

	public void Read(GGBinaryReader r)
	{
		int version = r.Read<int>();

		// A version below 1 reads nothing past the number, leaving the fields as they were.
		if (version >= 1)
		{
			m_deadLevel = r.Read<int>();
			m_HP_Target = r.Read<int>();
			m_maxHP = r.Read<int>();
			m_revivalPoints = r.Read<int>();
			m_revivalPointsMultiplier = r.Read<float>();
		}
	}
}
