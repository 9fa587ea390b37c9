/// <summary>
/// Holds a countdown (time left and original time) with an optional min/max range, and converts it
/// to and from a keyed sync object and a versioned binary stream, with the range carried as a
/// nested SaveData_RangeF.
/// </summary>
public class SyncData_Timer : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_Timer () : base() {}

  public enum Keys {
    TimeLeft,
    OriginalTime,
    TimeRange
  }
}

public class SaveData_Timer : BrataRen.MergeDragons.ISyncObject {

  public const int Format = 1;

  public float m_timeLeft;
  public float m_originalTime;
  /// <summary>
  /// Write decides by this flag, not by whether m_timeRange is null, so the flag must be true only
  /// when m_timeRange is set; Import and Read set the two together.
  /// </summary>
  public bool m_exists_timeRange;
  public SaveData_RangeF m_timeRange;

  public SaveData_Timer() {}

  public SaveData_Timer(GGBinaryReader r) {
    Read(r);
  }

  public SaveData_Timer(SyncData_Timer syncData) {
    Import(syncData);
  }

  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new BrataRen.MergeDragons.GGSyncObject();
    data.SetValue((int)SyncData_Timer.Keys.TimeLeft, m_timeLeft);
    data.SetValue((int)SyncData_Timer.Keys.OriginalTime, m_originalTime);
    // A null range is left out, and Import then finds no TimeRange key and sets the flag false.
    if(m_timeRange != null) {
      data.SetValue((int)SyncData_Timer.Keys.TimeRange, m_timeRange.Export());
    }
    return data;
  }

  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    m_timeLeft = syncData.GetFloat((int)SyncData_Timer.Keys.TimeLeft);
    m_originalTime = syncData.GetFloat((int)SyncData_Timer.Keys.OriginalTime);
    m_exists_timeRange = syncData.ContainsKey((int)SyncData_Timer.Keys.TimeRange);
    
    // Without the key, m_timeRange keeps its previous value even though the flag is now false.
    if (m_exists_timeRange) {
      var range = syncData.GetSyncObject<SyncData_RangeF>((int)SyncData_Timer.Keys.TimeRange);
      m_timeRange = new SaveData_RangeF(range);
    }
  }

  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_timeLeft);
    w.Write(m_originalTime);
    w.Write(m_exists_timeRange);
    if (m_exists_timeRange) {
      m_timeRange.Write(w);
    }
  }

  /// <summary>
  /// Format below 1 reports an error and leaves every field unchanged.
  /// </summary>
  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    if(format >= 1) {
      m_timeLeft = r.Read<float>();
      m_originalTime = r.Read<float>();
      m_exists_timeRange = r.Read<bool>();
      if (m_exists_timeRange) {
        m_timeRange = new SaveData_RangeF(r);
      }
    } else {
      GuiManager.ErrorMessage("Unsupported save format (" + format + ") when loading: " + this);
    }
  }
}
