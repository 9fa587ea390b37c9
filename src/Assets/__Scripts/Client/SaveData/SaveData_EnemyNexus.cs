/*
 * Stores which enemy prefab a nexus uses and whether it has spawned, either under two sync keys or
 * in a binary stream led by a format number.
 */
using UnityEngine;
using BrataRen.MergeDragons;

public class SyncData_EnemyNexus : GGSyncObject {
    /// <summary>
    /// Implicit values make EnemyPrefabName key 0 and IsSpawned key 1; inserting a member above
    /// either would shift them.
    /// </summary>
    public enum Keys
    {
        EnemyPrefabName,    // string
        IsSpawned           // bool
    }
}

public class SaveData_EnemyNexus : ISyncObject {
    public const int Format = 1;
    
    public string m_enemyPrefabName;
    public bool m_spawned;
    
    public SaveData_EnemyNexus() {
    }
    
    public SaveData_EnemyNexus(GGBinaryReader r) {
        Read(r);
    }
    
    public SaveData_EnemyNexus(SyncData_EnemyNexus syncData) {
        Import(syncData);
    }
    
    public GGSyncObject Export() {
        GGSyncObject result = new GGSyncObject();
        
        result.SetValue(SyncData_EnemyNexus.Keys.EnemyPrefabName, m_enemyPrefabName);
        result.SetValue(SyncData_EnemyNexus.Keys.IsSpawned, m_spawned);
        
        return result;
    }
    
    public void Import(GGSyncObject syncData) {
        m_enemyPrefabName = syncData.GetString(SyncData_EnemyNexus.Keys.EnemyPrefabName);
        m_spawned = syncData.GetBool(SyncData_EnemyNexus.Keys.IsSpawned);
    }
    
    public void Write(GGBinaryWriter w) {
        w.Write(Format);
        
        w.Write(m_enemyPrefabName);
        w.Write(m_spawned);
    }
    
    /// <summary>
    /// Both fields are read only for format 1 or later; an older stream leaves them at their
    /// current values.
    /// </summary>
    public void Read(GGBinaryReader r) {
        int format = r.Read<int>();
        
        if (format >= 1) {
            m_enemyPrefabName = r.Read<string>();
            m_spawned = r.Read<bool>();
        }
    }
}
