/*
 * Wraps an unsigned 64-bit timestamp for keyed sync export and for binary storage that begins with
 * a format number.
 */
using System;

public class SyncData_TimeStamp : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_TimeStamp () : base() {}

  public enum Keys {
    Timestamp
  }
}

public class SaveData_TimeStamp : BrataRen.MergeDragons.ISyncObject {

  public const int Format = 1;

  public UInt64 m_timestamp;

  public SaveData_TimeStamp() {}

  public SaveData_TimeStamp(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_TimeStamp(SyncData_TimeStamp syncData) {
    Import(syncData);
  }

  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new BrataRen.MergeDragons.GGSyncObject();
    // Exported as its decimal string, so 42 becomes "42"; Import reads it back with GetULong,
    // while Write stores the UInt64 itself.
    data.SetValue((int)SyncData_TimeStamp.Keys.Timestamp, m_timestamp.ToString());
    return data;
  }

  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    m_timestamp = syncData.GetULong((int)SyncData_TimeStamp.Keys.Timestamp);
  }

  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_timestamp);
  }

  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    // Format below 1 leaves the value unchanged.
    if(format >= 1) {
      m_timestamp = r.Read<UInt64>();
    }
  }
}
