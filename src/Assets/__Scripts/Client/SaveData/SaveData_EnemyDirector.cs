/*
 * Holds the enemy director's spawn and onslaught state and converts it to and from two forms: a
 * keyed GGSyncObject through Export and Import, and a binary stream through Write and Read.
 * SyncData_EnemyDirector supplies the integer keys for the keyed form, while the binary form
 * depends on a fixed field order led by a format number. Both enum states travel as their names in
 * both forms. The range and timer members hand each conversion to their own SaveData types.
 */
using UnityEngine;


using BrataRen.MergeDragons;

/// <summary>
/// Typed view of the keyed sync data; its constructor path into SaveData_EnemyDirector works
/// because Import accepts any GGSyncObject.
/// </summary>
public class SyncData_EnemyDirector : GGSyncObject {
    /// <summary>
    /// Export and Import address each value by these numbers, so a key's number and its stored
    /// type, noted beside it, must stay the same on both sides.
    /// </summary>
    public enum Keys
    {
        SpawnState                      = 0,    // string
        OnslaughtState                  = 1,    // string
        SpawnInterval                   = 2,    // float
        NumToSpawnThisInterval          = 3,    // int
        TotalSpawned                    = 4,    // int
        NumSpawnedThisOnslaught         = 5,    // int
        NumSpawnedThisInterval          = 6,    // int
        OnslaughtWave                   = 7,    // int
        NumToSpawnThisOnslaught         = 8,    // int
        OnslaughtTimeRange              = 9,    // SyncData_RangeF
        SpawnTimer                      = 10,   // SyncData_Timer
        OnslaughtTimer                  = 11,   // SyncData_Timer
        OnslaughtRapidSpawnTimer        = 12,   // SyncData_Timer
        InitialSpawnPointItemLevelTotal = 13,   // int
    }
}

// Before version 1, this serialized several enum fields as numbers.
// Since many of these are reordered ANY time a new behaviour is added, storing #s is no longer a valid
// way to serialize. Instead, strings (enum ToString()) will be used as an immutable identifier.
public class SaveData_EnemyDirector : ISyncObject {

    /// <summary>
    /// Written first by Write and checked by Read, which only fills fields when the stored number
    /// is 1 or higher.
    /// </summary>
    public const int Format = 1; // Increased to 1 on enum ToString serialization.

    public EnemyDirectorSpawnStateID    m_spawnState;
    public OnslaughtStateID             m_onslaughtState;
    public float                        m_normalSpawnIntervalSeconds;
    public int                          m_numToSpawnThisInterval;
    public int                          m_totalSpawned_Normal;
    public int                          m_numSpawned_thisOnslaught;
    public int                          m_numSpawnedThisInterval;
    public int                          m_onslaughtWave;
    public int                          m_numToSpawnThisOnslaught;
    public SaveData_RangeF              m_onslaughtTimeRange;
    public SaveData_Timer               m_spawnTimer;
    public SaveData_Timer               m_onslaughtTimer;
    public SaveData_Timer               m_onslaughtRapidSpawnTimer;
    public int                          m_initialSpawnPointItemLevelTotal;
    
    /// <summary>
    /// Leaves every field at its default, so the range and timer members start out null.
    /// </summary>
    public SaveData_EnemyDirector() {
    }
    
    /// <summary>
    /// Fills the instance straight from a stream laid out by Write.
    /// </summary>
    public SaveData_EnemyDirector(GGBinaryReader r) {
        Read(r);
    }
    
    public SaveData_EnemyDirector(SyncData_EnemyDirector syncData) {
        Import(syncData);
    }
    
    /// <summary>
    /// Builds a fresh keyed object from the current fields; the range and timer members are added
    /// only when non-null, so a missing key means the member was unset.
    /// </summary>
    public GGSyncObject Export() {
        GGSyncObject result = new GGSyncObject();
        
        // Stores enum states by name rather than by number, as the class comment explains.
        result.SetValue(SyncData_EnemyDirector.Keys.SpawnState, m_spawnState.ToString());
        result.SetValue(SyncData_EnemyDirector.Keys.OnslaughtState, m_onslaughtState.ToString());
        result.SetValue(SyncData_EnemyDirector.Keys.SpawnInterval, (float)m_normalSpawnIntervalSeconds);
        result.SetValue(SyncData_EnemyDirector.Keys.NumToSpawnThisInterval, m_numToSpawnThisInterval);
        result.SetValue(SyncData_EnemyDirector.Keys.TotalSpawned, m_totalSpawned_Normal);
        result.SetValue(SyncData_EnemyDirector.Keys.NumSpawnedThisOnslaught, m_numSpawned_thisOnslaught);
        result.SetValue(SyncData_EnemyDirector.Keys.NumSpawnedThisInterval, m_numSpawnedThisInterval);
        result.SetValue(SyncData_EnemyDirector.Keys.OnslaughtWave, m_onslaughtWave);
        result.SetValue(SyncData_EnemyDirector.Keys.NumToSpawnThisOnslaught, m_numToSpawnThisOnslaught);
        
        if (m_onslaughtTimeRange != null) {
            result.SetValue(SyncData_EnemyDirector.Keys.OnslaughtTimeRange, m_onslaughtTimeRange.Export());
        }
        
        if (m_spawnTimer != null) {
            result.SetValue(SyncData_EnemyDirector.Keys.SpawnTimer, m_spawnTimer.Export());
        }
        
        if (m_onslaughtTimer != null) {
            result.SetValue(SyncData_EnemyDirector.Keys.OnslaughtTimer, m_onslaughtTimer.Export());
        }
        
        if (m_onslaughtRapidSpawnTimer != null) {
            result.SetValue(SyncData_EnemyDirector.Keys.OnslaughtRapidSpawnTimer, m_onslaughtRapidSpawnTimer.Export());
        }

        result.SetValue(SyncData_EnemyDirector.Keys.InitialSpawnPointItemLevelTotal, m_initialSpawnPointItemLevelTotal);

        return result;
    }
    
    /// <summary>
    /// Reads every plain field by key, but a nested range or timer is only replaced when its key is
    /// present; otherwise the current field value is kept, which is null on a freshly constructed
    /// instance.
    /// </summary>
    public void Import(GGSyncObject syncData) {
        // The stored name is turned back into an enum value through Globals.GetEnumValue.
        m_spawnState                        = Globals.GetEnumValue<EnemyDirectorSpawnStateID>(syncData.GetString(SyncData_EnemyDirector.Keys.SpawnState));
        m_onslaughtState                    = Globals.GetEnumValue<OnslaughtStateID>(syncData.GetString(SyncData_EnemyDirector.Keys.OnslaughtState));
        m_normalSpawnIntervalSeconds        = syncData.GetFloat(SyncData_EnemyDirector.Keys.SpawnInterval);
        m_numToSpawnThisInterval            = syncData.GetInt(SyncData_EnemyDirector.Keys.NumToSpawnThisInterval);
        m_totalSpawned_Normal               = syncData.GetInt(SyncData_EnemyDirector.Keys.TotalSpawned);
        m_numSpawned_thisOnslaught          = syncData.GetInt(SyncData_EnemyDirector.Keys.NumSpawnedThisOnslaught);
        m_numSpawnedThisInterval            = syncData.GetInt(SyncData_EnemyDirector.Keys.NumSpawnedThisInterval);
        m_onslaughtWave                     = syncData.GetInt(SyncData_EnemyDirector.Keys.OnslaughtWave);
        m_numToSpawnThisOnslaught           = syncData.GetInt(SyncData_EnemyDirector.Keys.NumToSpawnThisOnslaught);
        
        // TryGetSyncObject hands back the typed sync object, which the SaveData constructor then
        // converts.
        SyncData_RangeF onslaughtTimeRageData;
        if (syncData.TryGetSyncObject(SyncData_EnemyDirector.Keys.OnslaughtTimeRange, out onslaughtTimeRageData)) {
            m_onslaughtTimeRange = new SaveData_RangeF(onslaughtTimeRageData);
        }
        
        SyncData_Timer spawnTimerData;
        if (syncData.TryGetSyncObject(SyncData_EnemyDirector.Keys.SpawnTimer, out spawnTimerData)) {
            m_spawnTimer = new SaveData_Timer(spawnTimerData);
        }
        
        SyncData_Timer onslaughtTimerData;
        if (syncData.TryGetSyncObject(SyncData_EnemyDirector.Keys.OnslaughtTimer, out onslaughtTimerData)) {
            m_onslaughtTimer = new SaveData_Timer(onslaughtTimerData);
        }
        
        SyncData_Timer onslaughtRapidSpawnTimerData;
        if (syncData.TryGetSyncObject(SyncData_EnemyDirector.Keys.OnslaughtRapidSpawnTimer, out onslaughtRapidSpawnTimerData)) {
            m_onslaughtRapidSpawnTimer = new SaveData_Timer(onslaughtRapidSpawnTimerData);
        }

        // Read last here, matching the order in which Export adds it, though keyed lookup does not
        // depend on order.
        m_initialSpawnPointItemLevelTotal = syncData.GetInt(SyncData_EnemyDirector.Keys.InitialSpawnPointItemLevelTotal);
    }
    
    /// <summary>
    /// Field order here must match Read exactly, since the binary form carries no keys. For
    /// example, swapping two int writes would silently swap their values on load.
    /// </summary>
    public void Write(GGBinaryWriter w) {
        w.Write(Format);
        w.Write(m_spawnState.ToString());
        w.Write(m_onslaughtState.ToString());
        w.Write(m_normalSpawnIntervalSeconds);
        w.Write(m_numToSpawnThisInterval);
        w.Write(m_totalSpawned_Normal);
        w.Write(m_numSpawned_thisOnslaught);
        w.Write(m_numSpawnedThisInterval);
        w.Write(m_onslaughtWave);
        w.Write(m_numToSpawnThisOnslaught);
        // Unlike Export there is no null check here, so the range and all three timers must be set
        // before calling Write, or it throws a NullReferenceException.
        m_onslaughtTimeRange.Write(w);
        m_spawnTimer.Write(w);
        m_onslaughtTimer.Write(w);
        m_onslaughtRapidSpawnTimer.Write(w);
        w.Write(m_initialSpawnPointItemLevelTotal);
    }
    
    /// <summary>
    /// The format number is read before anything else. Fields are assigned only for format 1 or
    /// higher; for any lower number, every field keeps its current value.
    /// </summary>
    public void Read(GGBinaryReader r) {
        int format = r.Read<int>();

        // One local is reused for both enum names, each read just before it is converted.
        string stringValue = string.Empty;
        if (format >= 1) {
            stringValue = r.Read<string>();
            m_spawnState = Globals.GetEnumValue<EnemyDirectorSpawnStateID>(stringValue);

            stringValue = r.Read<string>();
            m_onslaughtState = Globals.GetEnumValue<OnslaughtStateID>(stringValue);

            // These reads mirror the Write calls one for one: a float, then seven ints.
            m_normalSpawnIntervalSeconds = r.Read<float>();
            m_numToSpawnThisInterval = r.Read<int>();
            m_totalSpawned_Normal = r.Read<int>();
            m_numSpawned_thisOnslaught = r.Read<int>();
            m_numSpawnedThisInterval = r.Read<int>();
            m_onslaughtWave = r.Read<int>();
            m_numToSpawnThisOnslaught = r.Read<int>();
            // Each nested constructor reads its own portion from the same reader, so these must
            // run in the same order as the Write calls on those members.
            m_onslaughtTimeRange = new SaveData_RangeF(r);
            m_spawnTimer = new SaveData_Timer(r);
            m_onslaughtTimer = new SaveData_Timer(r);
            m_onslaughtRapidSpawnTimer = new SaveData_Timer(r);
            // Last value in the record, matching its position at the end of Write.
            m_initialSpawnPointItemLevelTotal = r.Read<int>();
        }
    }
}
