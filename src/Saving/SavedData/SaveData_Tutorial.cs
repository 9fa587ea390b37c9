/*
 * Keeps the names of tutorial tips already shown and moves them between a keyed sync object and a
 * binary stream that begins with a format number. It also exposes the save file names built from
 * one base name.
 */
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SyncData_Tutorial : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_Tutorial () : base() {}

  public enum Keys {
    TipsShown
  }
}

public class SaveData_Tutorial : BrataRen.MergeDragons.IBinarySerialization, BrataRen.MergeDragons.ISyncObject {

  public const int Format = 1;

  static string SaveFileNameStart = "Tutorial";
  /// <summary>
  /// With the base "Tutorial" these give "Tutorial.txt", "Tutorial_TEMP.txt" and
  /// "Tutorial_BACKUP.txt".
  /// </summary>
  static public string SaveFileName { get { return SaveFileNameStart + ".txt"; } }
  static public string TempSaveFileName { get { return SaveFileNameStart + "_TEMP.txt"; } }
  static public string BackupSaveFileName { get { return SaveFileNameStart + "_BACKUP.txt"; } }

  // tutorial progress
  public List<string> m_tipsShownBefore;

  public SaveData_Tutorial() {}

  public SaveData_Tutorial(GGBinaryReader r) {
    Read(r);
  }

  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new SyncData_Tutorial();
    if(m_tipsShownBefore != null) {
      data.SetValue((int)SyncData_Tutorial.Keys.TipsShown, m_tipsShownBefore.SerializeList());
    }
    return data;
  }

  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    // There is no empty-list fallback here, so for a missing key the field holds whatever
    // TryDeserializeList returns.
    m_tipsShownBefore = syncData.TryDeserializeList<string>((int)SyncData_Tutorial.Keys.TipsShown);
  }

  /// <summary>
  /// Needs m_tipsShownBefore to be non-null, since it reads Count directly; the stream holds the
  /// count, then one string per tip.
  /// </summary>
  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_tipsShownBefore.Count);
    foreach(var tipName in m_tipsShownBefore) {
      w.Write(tipName);
    }
  }

  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    // tutorial progress
    if (format >= 1) {
      int tipsSize = r.Read<int>();
      m_tipsShownBefore = new List<string>();
      for (int i = 0; i < tipsSize; ++i) {
        m_tipsShownBefore.Add(r.Read<string>());
      }
    } else {
      GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
    }
  }
}
