/*
 * Holds the saved state of one event, moving it two ways: Export and Import map each field to a
 * SyncData_Event key, while Write and Read stream the fields in a fixed order headed by Format.
 * The state covers its id, progress, end time, reward lists and which screens the player has seen.
 * Read applies one block per format number, so fields added in later formats keep their current
 * values when an older save is loaded. IsEventOver treats m_timeOfEventEnd as seconds since the
 * Unix epoch and compares it with the timer service's current UTC time.
 */
using System;
using BrataRen.MergeDragons;

public class SaveData_Event : ISyncObject
{
    /// <summary>
    /// Read has one block for each of formats 1 to 4. A new field needs this raised, a write at the
    /// end of Write and a matching block at the end of Read.
    /// </summary>
    public const int Format = 4;       // Version of save data

    public string m_eventId;
    public int m_eventProgress;
    public bool m_hasUserStartedEvent;
    public string m_eventName = string.Empty;
    public long m_timeOfLastFreeGacha;
    public long m_timeOfEventEnd;
    public bool m_hasTeaserBeenShown;
    public bool m_hasEventStartedBeenShown;
    public bool m_userReceivedFinalMissionReward;

    /// <summary>
    /// Reward ids and progress thresholds are kept as two separate arrays, and nothing here checks
    /// that their lengths match.
    /// </summary>
    public string[] m_rewardIds;
    public int[] m_rewardProgressThresholds;
    public bool m_hasUserSeenEventUpSellPopup;
    public bool m_hasUserSeenDoubleOffer;

    public string m_eventAtlasName;
    public string m_eventIconName;

    public SaveData_Event()
    {
    }

    public SaveData_Event(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_Event(SyncData_Event data)
    {
        Import(data);
    }

    /// <summary>
    /// Uses a strict comparison, so the event still counts as running at its exact end second. For
    /// example m_timeOfEventEnd = 86400 ends at 1970-01-02 00:00:00 UTC and is over only after that
    /// instant.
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
        SyncData_Event save = new SyncData_Event();
        save.SetValue(SyncData_Event.Keys.EventId, m_eventId);
        save.SetValue(SyncData_Event.Keys.EventProgress, m_eventProgress);
        save.SetValue(SyncData_Event.Keys.HasUserStartedEvent, m_hasUserStartedEvent);
        save.SetValue(SyncData_Event.Keys.EventName, m_eventName);
        // The two long timestamps are stored as their ToString text rather than as numbers, and
        // Import reads them back with GetLong.
        save.SetValue(SyncData_Event.Keys.TimeOfLastFreeGacha, m_timeOfLastFreeGacha.ToString());
        save.SetValue(SyncData_Event.Keys.TimeOfEventEnd, m_timeOfEventEnd.ToString());
        save.SetValue(SyncData_Event.Keys.HasTeaserBeenShown, m_hasTeaserBeenShown);
        save.SetValue(SyncData_Event.Keys.HasEventStartedBeenShown, m_hasEventStartedBeenShown);
        save.SetValue(SyncData_Event.Keys.UserReceivedFinalMissionReward, m_userReceivedFinalMissionReward);

        save.SetValue(SyncData_Event.Keys.RewardIds, GGSyncUtils.SerializeArray(m_rewardIds));
        save.SetValue(SyncData_Event.Keys.RewardProgressThresholds, GGSyncUtils.SerializeArray(m_rewardProgressThresholds));
        save.SetValue(SyncData_Event.Keys.HasUserSeenEventUpSellPopup, m_hasUserSeenEventUpSellPopup);
        save.SetValue(SyncData_Event.Keys.HasUserSeenDoubleOffer, m_hasUserSeenDoubleOffer);

        save.SetValue(SyncData_Event.Keys.EventAtlasName, m_eventAtlasName);
        save.SetValue(SyncData_Event.Keys.EventIconName, m_eventIconName);

        return save;
    }

    public void Import(GGSyncObject syncData)
    {
        m_eventId = syncData.GetString(SyncData_Event.Keys.EventId);
        m_eventProgress = syncData.GetInt(SyncData_Event.Keys.EventProgress);
        m_hasUserStartedEvent = syncData.GetBool(SyncData_Event.Keys.HasUserStartedEvent);
        m_timeOfLastFreeGacha = syncData.GetLong(SyncData_Event.Keys.TimeOfLastFreeGacha);
        m_timeOfEventEnd = syncData.GetLong(SyncData_Event.Keys.TimeOfEventEnd);
        m_hasTeaserBeenShown = syncData.GetBool(SyncData_Event.Keys.HasTeaserBeenShown);
        m_hasEventStartedBeenShown = syncData.GetBool(SyncData_Event.Keys.HasEventStartedBeenShown);
        m_userReceivedFinalMissionReward = syncData.GetBool(SyncData_Event.Keys.UserReceivedFinalMissionReward);

        // A missing name becomes an empty string, matching the field's initializer, so Write and
        // later readers never see null here.
        m_eventName = syncData.GetString(SyncData_Event.Keys.EventName) ?? string.Empty;

        // Missing reward arrays fall back to empty arrays, so callers can take Length without a
        // null check.
        m_rewardIds = GGSyncUtils.TryDeserializeArray<string>(syncData, SyncData_Event.Keys.RewardIds) ?? new string[] { };
        m_rewardProgressThresholds = GGSyncUtils.TryDeserializeArray<int>(syncData, SyncData_Event.Keys.RewardProgressThresholds) ?? new int[] { };
        m_hasUserSeenEventUpSellPopup = syncData.GetBool(SyncData_Event.Keys.HasUserSeenEventUpSellPopup);
        m_hasUserSeenDoubleOffer = syncData.GetBool(SyncData_Event.Keys.HasUserSeenDoubleOffer);
        
        // Unlike the name, atlas and icon names are not defaulted and may end up null. Write turns
        // that into an empty string.
        m_eventAtlasName = syncData.GetString(SyncData_Event.Keys.EventAtlasName);
        m_eventIconName = syncData.GetString(SyncData_Event.Keys.EventIconName);
    }

    #endregion

    #region IBinarySerialization

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_eventId);
        w.Write(m_eventProgress);
        w.Write(m_hasUserStartedEvent);
        w.Write(m_timeOfLastFreeGacha);
        w.Write(m_timeOfEventEnd);
        w.Write(m_hasTeaserBeenShown);
        w.Write(m_hasEventStartedBeenShown);
        // The name is written here, and Read takes it as the first field of its format 2 block,
        // right after the format 1 fields, so the stream order still lines up.
        w.Write(m_eventName);

        // A null array is written as a count of 0, so Read rebuilds it as an empty array rather
        // than null.
        if (m_rewardIds == null)
        {
            w.Write(0);
        }
        else
        {
            w.Write(m_rewardIds.Length);

            foreach (string rewardId in m_rewardIds)
            {
                w.Write(rewardId);
            }
        }

        if (m_rewardProgressThresholds == null)
        {
            w.Write(0);
        }
        else
        {
            w.Write(m_rewardProgressThresholds.Length);

            foreach (int rewardProgress in m_rewardProgressThresholds)
            {
                w.Write(rewardProgress);
            }
        }

        w.Write(m_hasUserSeenEventUpSellPopup);
        w.Write(m_hasUserSeenDoubleOffer);

        // Null and empty names are both written as an empty string, so the reader always finds a
        // string at this position.
        if (!string.IsNullOrEmpty(m_eventAtlasName))
        {
            w.Write(m_eventAtlasName);
        }
        else
        {
            w.Write(string.Empty);
        }

        if (!string.IsNullOrEmpty(m_eventIconName))
        {
            w.Write(m_eventIconName);
        }
        else
        {
            w.Write(string.Empty);
        }

        // Written last because it arrived with format 4. Moving it would shift every field read
        // after it.
        w.Write(m_userReceivedFinalMissionReward);
    }

    public void Read(GGBinaryReader r)
    {
        int formatRead = r.Read<int>();

        if (formatRead >= 1)
        {
            m_eventId = r.Read<string>();
            m_eventProgress = r.Read<int>();
            m_hasUserStartedEvent = r.Read<bool>();
            m_timeOfLastFreeGacha = r.Read<long>();
            m_timeOfEventEnd = r.Read<long>();
            m_hasTeaserBeenShown = r.Read<bool>();
            m_hasEventStartedBeenShown = r.Read<bool>();
        }

        if (formatRead >= 2)
        {
            m_eventName = r.Read<string>();

            // Each array is read as a count followed by that many elements, mirroring Write. A
            // count of 0 gives an empty array.
            int numRewards = r.Read<int>();
            m_rewardIds = new string[numRewards];

            for (int i = 0; i < numRewards; ++i)
            {
                m_rewardIds[i] = r.Read<string>();
            }

            int numRewardProgressMarkers = r.Read<int>();
            m_rewardProgressThresholds = new int[numRewardProgressMarkers];

            for (int i = 0; i < numRewardProgressMarkers; ++i)
            {
                m_rewardProgressThresholds[i] = r.Read<int>();
            }

            m_hasUserSeenEventUpSellPopup = r.Read<bool>();
            m_hasUserSeenDoubleOffer = r.Read<bool>();
        }

        // A format 2 save stops before this block, leaving the atlas and icon names and the final
        // reward flag at their prior values.
        if (formatRead >= 3)
        {
            m_eventAtlasName = r.Read<string>();
            m_eventIconName = r.Read<string>();
        }

        if (formatRead >= 4)
        {
            m_userReceivedFinalMissionReward = r.Read<bool>();
        }
    }
    
    #endregion
}
