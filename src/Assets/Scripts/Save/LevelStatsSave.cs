/*
 * Stores per-level play statistics and moves them between a versioned binary stream and a
 * GGSyncObject keyed by SyncData_LevelStats.Keys. Write always emits the current Format followed
 * by every field, and Read branches on the stored format so older streams still load. Export and
 * Import copy the same eight values with no format check, reading each key by its enum position.
 */
using BrataRen.MergeDragons;

public class SyncData_LevelStats : GGSyncObject
{
	/// <summary>
	/// Each member's position is its integer key in the sync data, so reordering or inserting
	/// members changes which value each key refers to.
	/// </summary>
	public enum Keys
	{
		TimesWon,
		TimesLost,
		MaxStarsAchieved,
		HighScore,
		BestTime,
		TimesWonSinceLastReward,
		NumProgressRewardsCollected,
		TimesExitedWithoutEnd
	}
}

public class SaveData_LevelStats : IBinarySerialization, ISyncObject
{
	/// <summary>
	/// Read handles formats 1 through 4; a new field needs this value raised and a matching branch
	/// in Read.
	/// </summary>
	public const int Format = 4;
	// Format 1:
	public int m_timesWon;
	public int m_timesLost;
	public int m_maxStarsAchieved;
	public int m_highScore;
	public float m_bestTime;

	// Format 2:
	public int m_timesWonSinceLastReward;
	public int m_numProgressRewardsCollected;

	// Format 4:
	public int m_timesExitedWithoutEnd;
	// end

	// constructor
	public SaveData_LevelStats() { }

	/// <summary>
	/// Used for deserialization
	/// </summary>
	/// <param name="r">Reader for bytes</param>
	public SaveData_LevelStats(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_LevelStats(SyncData_LevelStats syncData)
	{
		Import(syncData);
	}

	public GGSyncObject Export()
	{
		SyncData_LevelStats sync = new SyncData_LevelStats();
		sync.SetValue((int)SyncData_LevelStats.Keys.TimesWon, m_timesWon);
		sync.SetValue((int)SyncData_LevelStats.Keys.TimesLost, m_timesLost);
		sync.SetValue((int)SyncData_LevelStats.Keys.MaxStarsAchieved, m_maxStarsAchieved);
		sync.SetValue((int)SyncData_LevelStats.Keys.HighScore, m_highScore);
		sync.SetValue((int)SyncData_LevelStats.Keys.BestTime, m_bestTime);

		sync.SetValue((int)SyncData_LevelStats.Keys.TimesWonSinceLastReward, m_timesWonSinceLastReward);
		sync.SetValue((int)SyncData_LevelStats.Keys.NumProgressRewardsCollected, m_numProgressRewardsCollected);

		sync.SetValue((int)SyncData_LevelStats.Keys.TimesExitedWithoutEnd, m_timesExitedWithoutEnd);
		return sync;
	}

	public void Import(GGSyncObject syncData)
	{
		m_timesWon = syncData.GetInt((int)SyncData_LevelStats.Keys.TimesWon);
		m_timesLost = syncData.GetInt((int)SyncData_LevelStats.Keys.TimesLost);
		m_maxStarsAchieved = syncData.GetInt((int)SyncData_LevelStats.Keys.MaxStarsAchieved);
		m_highScore = syncData.GetInt((int)SyncData_LevelStats.Keys.HighScore);
		m_bestTime = syncData.GetFloat((int)SyncData_LevelStats.Keys.BestTime);

		m_timesWonSinceLastReward = syncData.GetInt((int)SyncData_LevelStats.Keys.TimesWonSinceLastReward);
		m_numProgressRewardsCollected = syncData.GetInt((int)SyncData_LevelStats.Keys.NumProgressRewardsCollected);
		m_timesExitedWithoutEnd = syncData.GetInt((int)SyncData_LevelStats.Keys.TimesExitedWithoutEnd);
	}

	/// <summary>
	/// Field order here must match Read: a format 4 stream holds the format int, four ints and a
	/// float, two reward counters, then the exit count.
	/// </summary>
	public void Write(GGBinaryWriter w)
	{
		w.Write(SaveData_LevelStats.Format);	// int -> bytes

		w.Write(m_timesWon);					// int -> bytes
		w.Write(m_timesLost);					// int -> bytes
		w.Write(m_maxStarsAchieved);			// int -> bytes
		w.Write(m_highScore);					// int -> bytes
		w.Write(m_bestTime);					// float -> bytes

		w.Write(m_timesWonSinceLastReward);
		w.Write(m_numProgressRewardsCollected);

		w.Write(m_timesExitedWithoutEnd);
	}

	/// <summary>
	/// Called by a constructor to populate the instance values.
	/// </summary>
	/// <param name="r">Reader that gives you access to the raw bytes.</param>
	public void Read(GGBinaryReader r)
	{
		// For example, a format 2 stream supplies every field except the exit count, which then
		// becomes 1.
		int fmt = r.Read<int>();			// Read an int -> parse fmt

		if (fmt >= 1)
		{
			m_timesWon = r.Read<int>();
			m_timesLost = r.Read<int>();
			m_maxStarsAchieved = r.Read<int>();
			m_highScore = r.Read<int>();
			m_bestTime = r.Read<float>();

			// Formats 1 and 2 hold a string list and an int after the best time; they are read and
			// discarded so the reader stays aligned for the fields after them.
			if (fmt < 3)
			{
				r.ReadList<string>();
				r.Read<int>();
			}
		}
		// format 2 or more
		if (fmt >= 2)
		{
			m_timesWonSinceLastReward = r.Read<int>();
			m_numProgressRewardsCollected = r.Read<int>();
		}

		if (fmt >= 4)
		{
			m_timesExitedWithoutEnd = r.Read<int>();
		}
		else
		{
			// Legacy behavior. If we don't have this stat, we shouldn't award stars for it.
			m_timesExitedWithoutEnd = 1;
		}
	}
	/// <summary>
	/// Lists each of the eight fields as a name: value pair, in declaration order.
	/// </summary>
	public override string ToString()
	{
		return string.Format("{0}: {1}, {2}: {3}, {4}: {5}, {6}: {7}, {8}: {9}, {10}: {11}, {12}: {13}, {14}: {15}",
			nameof(m_timesWon), m_timesWon,
			nameof(m_timesLost), m_timesLost,
			nameof(m_maxStarsAchieved), m_maxStarsAchieved,
			nameof(m_highScore), m_highScore,
			nameof(m_bestTime), m_bestTime, 
			nameof(m_timesWonSinceLastReward), m_timesWonSinceLastReward,
			nameof(m_numProgressRewardsCollected), m_numProgressRewardsCollected,
			nameof(m_timesExitedWithoutEnd), m_timesExitedWithoutEnd);
	}
}
