/// <summary>
/// Save Data object for Goals
/// </summary>
//---------------------------------------------------------------------------
using System;
using BrataRen.MergeDragons;

public class SyncData_Goal : GGSyncObject
{
    /// <summary>
    /// These numbers are what Export and Import store each field under, so renumbering them breaks
    /// reading of existing sync data.
    /// </summary>
    public enum Keys
    {
        LocalID = 0,
        TimesDoneSoFar = 1,
        IsCompleted = 2,
        EverViewed = 3
    }
}

public class SaveData_Goal : ISyncObject
{
    /// <summary>
    /// Format 2 appended m_everViewed, and Read handles both formats.
    /// </summary>
    public const int Format = 2;       // Version of save data

    public string m_localID;        // Goal ID
    public int m_timesDoneSoFar;
    public bool m_completed = false;
    public bool m_everViewed = false;

    public SaveData_Goal()
    {
    }

    public SaveData_Goal(GGBinaryReader r)
    {
        Read(r);
    }

    public SaveData_Goal(SyncData_Goal syncData)
    {
        Import(syncData);
    }

    #region ISyncObject

    public GGSyncObject Export()
    {
        // Built as a plain GGSyncObject but filled under SyncData_Goal keys, the same keys Import
        // reads.
        GGSyncObject save = new GGSyncObject();
        save.SetValue(SyncData_Goal.Keys.LocalID, m_localID);
        save.SetValue(SyncData_Goal.Keys.TimesDoneSoFar, m_timesDoneSoFar);
        save.SetValue(SyncData_Goal.Keys.IsCompleted, m_completed);
        save.SetValue(SyncData_Goal.Keys.EverViewed, m_everViewed);

        return save;
    }

    public void Import(GGSyncObject syncData)
    {
        m_localID = syncData.GetString(SyncData_Goal.Keys.LocalID);
        m_timesDoneSoFar = syncData.GetInt(SyncData_Goal.Keys.TimesDoneSoFar);
        m_completed = syncData.GetBool(SyncData_Goal.Keys.IsCompleted);
        m_everViewed = syncData.GetBool(SyncData_Goal.Keys.EverViewed);
    }
    #endregion

    #region IBinarySerialization

    /// <summary>
    /// Always emits the format 2 layout, ending with the viewed flag that Read takes in its second
    /// block.
    /// </summary>
    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);
        w.Write(m_localID);
        w.Write(m_timesDoneSoFar);
        w.Write(m_completed);
        w.Write(m_everViewed);
    }

    public void Read(GGBinaryReader r)
    {
        int formatRead = r.Read<int>();

        if (formatRead >= 1)
        {
            m_localID = r.Read<string>();
            m_timesDoneSoFar = r.Read<int>();
            m_completed = r.Read<bool>();
        }

        if (formatRead >= 2)
        {
            m_everViewed = r.Read<bool>();
        }
        else
        {
            // A format 1 save has no viewed flag, so the field is reset to false here instead of
            // keeping whatever the object held before.
            m_everViewed = false;
        }
    }

    #endregion
}
