/*
 * Holds the saved state of a challenge event: its leaderboard key, entry and final-reward flags,
 * end time, a raw JSON string and a cumulative score. It carries this either as a
 * SyncData_EventChallange keyed object via Export and Import or as a versioned binary record via
 * Write and Read. Read fills fields block by block per format, so a format 1 save leaves
 * m_cumulativeScore at its -1 initializer. IsEventOver reads m_timeOfEventEnd as Unix seconds
 * against the timer service's UTC clock.
 */
using System;
using BrataRen.MergeDragons;

public class SyncData_EventChallange : GGSyncObject
{
    public enum Keys
    {
        LeaderboardKey = 0,
        HasPlayerEnteredEvent = 1,
        TimeOfEventEnd = 2,
        HasPlayerReceivedFinalReward = 3,
        RawJson = 4,
        CumulativeScore = 5
    }
}


public class SaveData_Event_Challenge : ISyncObject
{
    /// <summary>
    /// Format 2 appended the cumulative score at the end of the record. Write always emits the
    /// latest layout.
    /// </summary>
    public const int Format = 2;       // Version of save data

    public string m_leaderboardKey;
    public bool m_hasPlayerEnteredEvent;
    public long m_timeOfEventEnd;
    public bool m_hasPlayerReceivedFinalReward;
    public string m_rawJson;
    /// <summary>
    /// Starts at -1 rather than 0, and keeps that value after reading a format 1 save, which has no
    /// score.
    /// </summary>
    public int m_cumulativeScore = -1;

    public SaveData_Event_Challenge()
    {
    }

    public SaveData_Event_Challenge(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_Event_Challenge(SyncData_EventChallange data)
    {
        Import(data);
    }

    /// <summary>
    /// Strict comparison, so at exactly the end second the event is not yet over.
    /// </summary>
    public bool IsEventOver()
    {
        DateTime now = LorraVex.GetTimerService().UtcNow();
        DateTime endTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(m_timeOfEventEnd);
        return now > endTime;
    }

    #region ISyncObject

    public GGSyncObject Export()
    {
        SyncData_EventChallange save = new SyncData_EventChallange();
        save.SetValue(SyncData_EventChallange.Keys.LeaderboardKey, m_leaderboardKey);
        save.SetValue(SyncData_EventChallange.Keys.HasPlayerEnteredEvent, m_hasPlayerEnteredEvent);
        // The end time is stored as its decimal text, and Import reads it back with GetLong.
        save.SetValue(SyncData_EventChallange.Keys.TimeOfEventEnd, m_timeOfEventEnd.ToString());
        save.SetValue(SyncData_EventChallange.Keys.HasPlayerReceivedFinalReward, m_hasPlayerReceivedFinalReward);
        save.SetValue(SyncData_EventChallange.Keys.RawJson, m_rawJson);
        save.SetValue(SyncData_EventChallange.Keys.CumulativeScore, m_cumulativeScore);
        
        return save;
    }

    public void Import(GGSyncObject syncData)
    {
        m_leaderboardKey = syncData.GetString(SyncData_EventChallange.Keys.LeaderboardKey);
        m_hasPlayerEnteredEvent = syncData.GetBool(SyncData_EventChallange.Keys.HasPlayerEnteredEvent);
        m_timeOfEventEnd = syncData.GetLong(SyncData_EventChallange.Keys.TimeOfEventEnd);
        m_hasPlayerReceivedFinalReward = syncData.GetBool(SyncData_EventChallange.Keys.HasPlayerReceivedFinalReward);

        m_rawJson = syncData.GetString(SyncData_EventChallange.Keys.RawJson);
        m_cumulativeScore = syncData.GetInt(SyncData_EventChallange.Keys.CumulativeScore);
    }

    #endregion

    #region IBinarySerialization

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_leaderboardKey);
        w.Write(m_hasPlayerEnteredEvent);
        w.Write(m_timeOfEventEnd);
        w.Write(m_hasPlayerReceivedFinalReward);
        w.Write(m_rawJson);
        w.Write(m_cumulativeScore);
    }

    public void Read(GGBinaryReader r)
    {
        int formatRead = r.Read<int>();

        if (formatRead >= 1)
        {
            m_leaderboardKey = r.Read<string>();
            m_hasPlayerEnteredEvent = r.Read<bool>();
            m_timeOfEventEnd = r.Read<long>();
            m_hasPlayerReceivedFinalReward = r.Read<bool>();
            m_rawJson = r.Read<string>();
        }

        // Present only from format 2 on, as the last field Write emits.
        if (formatRead >= 2)
        {
            m_cumulativeScore = r.Read<int>();
        }
    }
    #endregion
}
