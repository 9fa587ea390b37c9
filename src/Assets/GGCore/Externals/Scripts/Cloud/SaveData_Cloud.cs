/*
 * Holds a cloud on/off flag and a set of pending file names, and converts them both to a keyed
 * sync object (Export/Import) and to a versioned binary record (Write/Read); SyncData_Cloud
 * supplies the keys for the sync form.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SyncData_Cloud : GGSyncObject
{
    public enum Keys
    {
        IsActive,
        PendingFiles
    }
}

public class SaveData_Cloud : IBinarySerialization, ISyncObject
{
    private const int Format = 1;

    public bool IsActive = false;
    /// <summary>
    /// Stored as a set, so duplicate names collapse on Import and Read; both serialisers turn it
    /// into a list whose order follows set enumeration.
    /// </summary>
    public HashSet<string> PendingFiles = new HashSet<string>();

    public SaveData_Cloud() { }

    public GGSyncObject Export()
    {
        GGSyncObject gdo = new GGSyncObject();

        gdo.SetValue(SyncData_Cloud.Keys.IsActive, IsActive);
        gdo.SetValue(SyncData_Cloud.Keys.PendingFiles, GGSyncUtils.SerializeList(new List<string>( PendingFiles ?? new HashSet<string>() )));

        return gdo;
    }

    public void Import(GGSyncObject syncData)
    {
        IsActive = syncData.GetBool(SyncData_Cloud.Keys.IsActive);
        PendingFiles = new HashSet<string>( GGSyncUtils.TryDeserializeList<string>(syncData, SyncData_Cloud.Keys.PendingFiles) ?? new List<string>() );
    }

    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);

        w.Write(IsActive);
        w.Write(new List<string>( PendingFiles ?? new HashSet<string>() ));
    }

    public void Read(GGBinaryReader r)
    {
        int version = r.Read<int>();

        if (version >= 1)
        {
            IsActive = r.Read<bool>();
            PendingFiles = new HashSet<string>(r.ReadList<string>() ?? new List<string>());
        }
    }
}
