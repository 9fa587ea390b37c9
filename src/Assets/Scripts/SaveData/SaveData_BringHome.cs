/*
 * Holds a list of drawn objects under its own save files and converts it to and from a sync object
 * and a versioned binary stream. Export files each object under its m_guid beneath the
 * DrawnObjects key. Import rebuilds the list from those entries. Write and Read use a format
 * number, then a count, then the objects.
 */
using BrataRen.MergeDragons;
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;

public class SyncData_BringHome : GGSyncObject
{
    public enum Keys
    {
        DrawnObjects,
    }
}

public class SaveData_BringHome : IBinarySerialization, ISyncObject
{
    private const string k_saveFileName = "_BringHome";
    /// <summary>
    /// All three file names share the base name and differ only by suffix.
    /// </summary>
    public static string SaveFileName { get { return k_saveFileName + ".txt"; } }
    public static string TempSaveFileName { get { return k_saveFileName + "_TEMP.txt"; } }
    public static string BackupSaveFileName { get { return k_saveFileName + "_BACKUP.txt"; } }

    public const int Format = 1;

    public List<SaveData_DrawnObject> m_drawnObjectsData;

    public SaveData_BringHome()
    {
        
    }

    public SaveData_BringHome(GGBinaryReader r)
    {
        Read(r);
    }
    
    public SaveData_BringHome(GGSyncObject syncData)
    {
        Import(syncData);
    }

    public GGSyncObject Export()
    {
        SyncData_BringHome syncData_bringHome = new SyncData_BringHome();
        
        var drawnObjectsSyncData = new GGSyncObject();

        if (m_drawnObjectsData != null)
        {
            for (int i = 0; i < m_drawnObjectsData.Count; i++)
            {
                var drawnObjectData = m_drawnObjectsData[i];
                drawnObjectsSyncData.SetValue(drawnObjectData.m_guid, drawnObjectData.Export());
            }
        }
        // The DrawnObjects key is written even when the list is null or empty, so an export always
        // carries an entry, possibly empty.
        syncData_bringHome.SetValue((int)SyncData_BringHome.Keys.DrawnObjects, drawnObjectsSyncData);

        return syncData_bringHome;
    }

    public void Import(GGSyncObject syncData)
    {
        // Starts a fresh list on each import, so the result holds only objects present in this
        // sync data.
        m_drawnObjectsData = new List<SaveData_DrawnObject>();

        GGSyncObject ggSyncObject;
        if (syncData.TryGetSyncObject((int)SyncData_BringHome.Keys.DrawnObjects, out ggSyncObject))
        {
            var syncData_DrawnObjects = ggSyncObject.GetUnorderedList<SyncData_DrawnObject>();
            foreach (var syncData_DrawnObject in syncData_DrawnObjects)
            {
                // Null or empty entries are dropped, so the imported count can be lower than the
                // number of stored entries.
                if (syncData_DrawnObject != null && !syncData_DrawnObject.IsEmpty())
                {
                    var saveData_drawnObject = new SaveData_DrawnObject(syncData_DrawnObject);
                    m_drawnObjectsData.Add(saveData_drawnObject);
                }
            }
        }
    }
    
    public void Write(GGBinaryWriter w)
    {
        w.Write(Format);

        w.Write(m_drawnObjectsData.Count);
        foreach (var info in m_drawnObjectsData)
        {
            info.Write(w);
        }
    }

    public void Read(GGBinaryReader r)
    {
        int version = (int)r.Read<int>();
        // Older versions are reported through the error message and m_drawnObjectsData is left
        // unchanged.
        if (version >= Format)
        {
            int count = r.Read<int>();
            m_drawnObjectsData = new List<SaveData_DrawnObject>();
            for (int i = 0; i < count; i++)
            {
                m_drawnObjectsData.Add(new SaveData_DrawnObject(r));
            }
        }
        else
        {
            GuiManager.ErrorMessage(string.Format("Unsupported save format ({0}) when loading: {1}", version, this));
        }
    }
}
