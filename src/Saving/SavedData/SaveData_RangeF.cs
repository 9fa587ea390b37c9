/*
 * Keeps a float minimum and maximum and moves them between a keyed sync object (Export and Import)
 * and a binary stream headed by a format number (Write and Read). Export builds a plain
 * GGSyncObject keyed by SyncData_RangeF's key numbers. Read takes both floats only for format 1 or
 * above; otherwise it reports an error and leaves them unchanged.
 */
using System;

public class SaveData_RangeF : BrataRen.MergeDragons.ISyncObject {

  public const int Format = 1;

  public Single m_min;
  public Single m_max;

  public SaveData_RangeF() {}

  public SaveData_RangeF(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_RangeF(SyncData_RangeF syncData) {
    Import(syncData);
  }
  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new BrataRen.MergeDragons.GGSyncObject();
    data.SetValue((int)SyncData_RangeF.Keys.Min, m_min);
    data.SetValue((int)SyncData_RangeF.Keys.Max, m_max);
    return data;
  }

  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    m_min = syncData.GetFloat((int)SyncData_RangeF.Keys.Min);
    m_max = syncData.GetFloat((int)SyncData_RangeF.Keys.Max);
  }

  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_min);
    w.Write(m_max);
  }

  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    if (format >= 1) {
      m_min = r.Read<Single>();
      m_max = r.Read<Single>();
    } else {
      GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
    }
  }
}
