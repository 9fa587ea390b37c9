/*
 * Stores a victory chest's prefab name, unlock start time and whether unlocking has begun, and
 * moves them through sync export, binary storage and a VictoryChestVO. The start time stays a raw
 * Int64 throughout and becomes a DateTime only in ToVictoryChestVO.
 */
using System;
using BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory;

public class SyncData_VictoryChest : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_VictoryChest () : base() {}

  public enum Keys {
    ChestPrefabName,
    TimeUnlockStarted,
    HasStartedUnlocking
  }
}

public class SaveData_VictoryChest : BrataRen.MergeDragons.ISyncObject {

  public const int Format = 1;

  public String m_chestPrefabName;
  public Int64 m_timeUnlockStarted;
  public bool m_hasStartedUnlocking;

  public SaveData_VictoryChest() {}

  public SaveData_VictoryChest(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_VictoryChest(SyncData_VictoryChest data) {
    Import(data);
  }

  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new SyncData_VictoryChest();
    data.SetValue((int)SyncData_VictoryChest.Keys.ChestPrefabName, m_chestPrefabName);
    // The Int64 goes out as a decimal string and comes back through GetLong, while Write stores
    // the Int64 itself.
    data.SetValue((int)SyncData_VictoryChest.Keys.TimeUnlockStarted, m_timeUnlockStarted.ToString());
    data.SetValue((int)SyncData_VictoryChest.Keys.HasStartedUnlocking, m_hasStartedUnlocking);
    return data;
  }

  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    m_chestPrefabName = syncData.GetString((int)SyncData_VictoryChest.Keys.ChestPrefabName);
    m_timeUnlockStarted = syncData.GetLong((int)SyncData_VictoryChest.Keys.TimeUnlockStarted);
    m_hasStartedUnlocking = syncData.GetBool((int)SyncData_VictoryChest.Keys.HasStartedUnlocking);
  }

  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_chestPrefabName);
    w.Write(m_timeUnlockStarted);
    w.Write(m_hasStartedUnlocking);
  }

  /// <summary>
  /// Format below 1 leaves all three fields unchanged.
  /// </summary>
  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    if(format >= 1) {
      m_chestPrefabName = r.Read<String>();
      m_timeUnlockStarted = r.Read<Int64>();
      m_hasStartedUnlocking = r.Read<Boolean>();
    }
  }

  public VictoryChestVO ToVictoryChestVO () {
    var vo = new VictoryChestVO();
    vo.m_chestPrefabName = m_chestPrefabName;
    // The stored number is read as a UTC Windows file time in 100-nanosecond intervals, so it must
    // have been produced in that form; FromFileTimeUtc throws for negative values, and 0 gives the
    // file-time epoch.
    vo.m_timeUnlockStarted = DateTime.FromFileTimeUtc(m_timeUnlockStarted);
    vo.m_hasStartedUnlocking = m_hasStartedUnlocking;
    return vo;
  }

}
