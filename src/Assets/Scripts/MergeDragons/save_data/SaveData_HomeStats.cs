/// <summary>
/// Save data for home stats
/// </summary>

using System;
using BrataRen.MergeDragons;

public class SyncData_HomeStats : GGSyncObject
{
    /// <summary>
    /// Key numbers are stored with the data, so existing values must not be renumbered. The
    /// trailing comments give the value type each key holds.
    /// </summary>
    public enum Keys
    {
        DragonPower = 0,        // int
        UnhealedLand = 1,       // int
        HealedLand = 2,         // int
        FogTilesLeft = 3,       // int
        RunningScore = 4,       // int
        BestDragon1 = 5,        // string
        BestDragon2 = 6,        // string
        BestDragon3 = 7,        // string
        StarsEarned = 8,        // int
        HomeSleepDiscount = 9,  // int
        BestHomeId = 10,         // string
    }
}


public class SaveData_HomeStats : IBinarySerialization, ISyncObject
{
    /// <summary>
    /// Format 2 appended the sleep discount and best home id. Older saves get the field
    /// initializers for both.
    /// </summary>
    public const int Format = 2; // Version of save data format

    public int m_dragonPower = 0;
    public int m_unhealedLand = 0;
    public int m_healedLand = 0;
    public int m_fogTilesLeft = 0;
    public int m_runningScore = 0;
    public string m_bestDragon1 = string.Empty;
    public string m_bestDragon2 = string.Empty;
    public string m_bestDragon3 = string.Empty;
    public int m_starsEarned = 0;
    /// <summary>
    /// Defaults to 1 rather than 0, and a format 1 save keeps this default.
    /// </summary>
    public int m_homeSleepDiscount = 1;
    /// <summary>
    /// Kept as the home id when a format 1 save is read, since such saves carry no home id.
    /// </summary>
    public string m_bestHomeId = "MonsterHouse_1";

    /// <summary>
    /// No constructor here takes sync data, unlike the other save records, so Import is called on
    /// an existing instance instead.
    /// </summary>
    public SaveData_HomeStats()
    {
    }

    public SaveData_HomeStats(GGBinaryReader r)
    {
        Read(r);
    }

    #region ISyncObject

    /// <summary>
    /// For sync data only the key numbers matter; the order of these calls does not.
    /// </summary>
    public GGSyncObject Export()
    {
        SyncData_HomeStats save = new SyncData_HomeStats();
        save.SetValue(SyncData_HomeStats.Keys.DragonPower, m_dragonPower);
        save.SetValue(SyncData_HomeStats.Keys.UnhealedLand, m_unhealedLand);
        save.SetValue(SyncData_HomeStats.Keys.HealedLand, m_healedLand);
        save.SetValue(SyncData_HomeStats.Keys.FogTilesLeft, m_fogTilesLeft);
        save.SetValue(SyncData_HomeStats.Keys.RunningScore, m_runningScore);
        save.SetValue(SyncData_HomeStats.Keys.BestDragon1, m_bestDragon1);
        save.SetValue(SyncData_HomeStats.Keys.BestDragon2, m_bestDragon2);
        save.SetValue(SyncData_HomeStats.Keys.BestDragon3, m_bestDragon3);
        save.SetValue(SyncData_HomeStats.Keys.StarsEarned, m_starsEarned);

        save.SetValue(SyncData_HomeStats.Keys.HomeSleepDiscount, m_homeSleepDiscount);
        save.SetValue(SyncData_HomeStats.Keys.BestHomeId, m_bestHomeId);

        return save;
    }

    public void Import(GGSyncObject syncData)
    {
        // Values go straight into the fields with no fallback. What a missing key yields is
        // decided by GGSyncObject.
        m_dragonPower = syncData.GetInt(SyncData_HomeStats.Keys.DragonPower);
        m_unhealedLand = syncData.GetInt(SyncData_HomeStats.Keys.UnhealedLand);
        m_healedLand = syncData.GetInt(SyncData_HomeStats.Keys.HealedLand);
        m_fogTilesLeft = syncData.GetInt(SyncData_HomeStats.Keys.FogTilesLeft);
        m_runningScore = syncData.GetInt(SyncData_HomeStats.Keys.RunningScore);
        m_bestDragon1 = syncData.GetString(SyncData_HomeStats.Keys.BestDragon1);
        m_bestDragon2 = syncData.GetString(SyncData_HomeStats.Keys.BestDragon2);
        m_bestDragon3 = syncData.GetString(SyncData_HomeStats.Keys.BestDragon3);
        m_starsEarned = syncData.GetInt(SyncData_HomeStats.Keys.StarsEarned);

        m_homeSleepDiscount = syncData.GetInt(SyncData_HomeStats.Keys.HomeSleepDiscount);
        m_bestHomeId = syncData.GetString(SyncData_HomeStats.Keys.BestHomeId);
    }

    #endregion

    #region IBinarySerialization

    /// <summary>
    /// Write and Read must list fields in the same order. The two format 2 fields come last to
    /// match Read's second block.
    /// </summary>
    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);

        w.Write(m_dragonPower);
        w.Write(m_unhealedLand);
        w.Write(m_healedLand);
        w.Write(m_fogTilesLeft);
        w.Write(m_runningScore);
        w.Write(m_bestDragon1);
        w.Write(m_bestDragon2);
        w.Write(m_bestDragon3);
        w.Write(m_starsEarned);
        w.Write(m_homeSleepDiscount);
        w.Write(m_bestHomeId);
    }


    public void Read(GGBinaryReader r)
    {
        // Reading a format 1 save fills the first nine fields and leaves the sleep discount at 1
        // and the home id at its default.
        int formatRead = r.Read<int>();

        if (formatRead >= 1)
        {
            m_dragonPower = r.Read<int>();
            m_unhealedLand = r.Read<int>();
            m_healedLand = r.Read<int>();
            m_fogTilesLeft = r.Read<int>();
            m_runningScore = r.Read<int>();
            m_bestDragon1 = r.Read<string>();
            m_bestDragon2 = r.Read<string>();
            m_bestDragon3 = r.Read<string>();
            m_starsEarned = r.Read<int>();
        }

        if (formatRead >= 2)
        {
            m_homeSleepDiscount = r.Read<int>();
            m_bestHomeId = r.Read<string>();
        }
    }
    #endregion
}
