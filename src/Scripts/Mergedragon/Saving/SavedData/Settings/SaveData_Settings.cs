/*
 * Captures user settings and a few reward-video counters, converts them to a keyed sync object or
 * a versioned binary stream, and applies them back to the running game. GetSaveDataObject
 * snapshots the current game state into a new instance. InitSettingsFromSaveData pushes a loaded
 * instance's values into Game, the player and the leaderboard controller. Read fills fields added
 * in later formats only when the stored format reaches them, and gives a few settings explicit
 * defaults for older data.
 */
using System;
using UnityEngine;

public class SyncData_Settings : BrataRen.MergeDragons.GGSyncObject {
  public SyncData_Settings () : base() {}

  /// <summary>
  /// Export and Import store these enum positions as keys, so new keys belong at the end.
  /// </summary>
  public enum Keys {
    Sound,
    Music,
    Tutorial,
    ChildMode,
    Performance,
    TapConfirm,
    CampAutonomy,
    PlayerName,
    RvChaliceWatchCount,
    RvChaliveWatchTime,
    RvDragonSleepWatchCount,
    RvDragonSleepWatchTime,
    IsPeppeEnabled,
    PreferDragonMerge
  }
}

// user-defined settings
public class SaveData_Settings : BrataRen.MergeDragons.IBinarySerialization, BrataRen.MergeDragons.ISyncObject {

  public const int Format = 8;

  public bool m_soundOn;
  public bool m_musicOn;
  public bool m_tutorialOn;
  public bool m_noPurchaseModeOn;
  public Single m_performanceVsBatteryRatio;
  public bool m_tapConfirmOn;
  public bool m_campAutonomyOn;
  public String m_playerName = String.Empty;
  public int m_rvChaliceWatchCount;
  public Int64 m_rvChaliceWatchTime;
  public int m_rvDragonSleepWatchCount;
  public Int64 m_rvDragonSleepWatchTime;
  public bool m_isPeppeEnabled;
  /// <summary>
  /// This field is private, so it is set only by Read, Import or GetSaveDataObject, and read by
  /// Export, Write and InitSettingsFromSaveData.
  /// </summary>
  bool m_preferDragonMerge;

  public SaveData_Settings() {}

  public SaveData_Settings(GGBinaryReader r) {
    Read(r);
  }

  public BrataRen.MergeDragons.GGSyncObject Export() {
    var data = new SyncData_Settings();
    data.SetValue((int)SyncData_Settings.Keys.Sound, m_soundOn);
    data.SetValue((int)SyncData_Settings.Keys.Music, m_musicOn);
    data.SetValue((int)SyncData_Settings.Keys.Tutorial, m_tutorialOn);
    data.SetValue((int)SyncData_Settings.Keys.ChildMode, m_noPurchaseModeOn);
    data.SetValue((int)SyncData_Settings.Keys.Performance, m_performanceVsBatteryRatio);
    data.SetValue((int)SyncData_Settings.Keys.TapConfirm, m_tapConfirmOn);
    data.SetValue((int)SyncData_Settings.Keys.CampAutonomy, m_campAutonomyOn);
    data.SetValue((int)SyncData_Settings.Keys.PlayerName, m_playerName);
    data.SetValue((int)SyncData_Settings.Keys.RvChaliceWatchCount, m_rvChaliceWatchCount);
    // The two Int64 watch times are exported as decimal strings; Import parses them back with
    // Int64.TryParse, which stores 0 when the string is missing or not a number.
    data.SetValue((int)SyncData_Settings.Keys.RvChaliveWatchTime, m_rvChaliceWatchTime.ToString());
    data.SetValue((int)SyncData_Settings.Keys.RvDragonSleepWatchCount, m_rvDragonSleepWatchCount);
    data.SetValue((int)SyncData_Settings.Keys.RvDragonSleepWatchTime, m_rvDragonSleepWatchTime.ToString());
    data.SetValue((int)SyncData_Settings.Keys.IsPeppeEnabled, m_isPeppeEnabled);
    data.SetValue((int)SyncData_Settings.Keys.PreferDragonMerge, m_preferDragonMerge);
    return data;
  }
  public void Import(BrataRen.MergeDragons.GGSyncObject syncData) {
    m_soundOn = syncData.GetBool((int)SyncData_Settings.Keys.Sound);
    m_musicOn = syncData.GetBool((int)SyncData_Settings.Keys.Music);
    m_tutorialOn = syncData.GetBool((int)SyncData_Settings.Keys.Tutorial);
    m_noPurchaseModeOn = syncData.GetBool((int)SyncData_Settings.Keys.ChildMode);
    m_performanceVsBatteryRatio = syncData.GetFloat((int)SyncData_Settings.Keys.Performance);
    m_tapConfirmOn = syncData.GetBool((int)SyncData_Settings.Keys.TapConfirm);
    m_campAutonomyOn = syncData.GetBool((int)SyncData_Settings.Keys.CampAutonomy);
    m_playerName = syncData.GetString((int)SyncData_Settings.Keys.PlayerName);
    m_rvChaliceWatchCount = syncData.GetInt((int)SyncData_Settings.Keys.RvChaliceWatchCount);
    var rvChalice = syncData.GetString((int)SyncData_Settings.Keys.RvChaliveWatchTime);
    Int64.TryParse(rvChalice, out m_rvChaliceWatchTime);
    m_rvDragonSleepWatchCount = syncData.GetInt((int)SyncData_Settings.Keys.RvDragonSleepWatchCount);
    var rvDragonSleep = syncData.GetString((int)SyncData_Settings.Keys.RvDragonSleepWatchTime);
    Int64.TryParse(rvDragonSleep, out m_rvDragonSleepWatchTime);
    m_isPeppeEnabled = syncData.GetBool((int)SyncData_Settings.Keys.IsPeppeEnabled);
    m_preferDragonMerge = syncData.GetBool((int)SyncData_Settings.Keys.PreferDragonMerge);
  }

  /// <summary>
  /// The field order here must stay identical to the order in Read; a new setting goes at the end,
  /// with Format raised and a matching format check added.
  /// </summary>
  public void Write(GGBinaryWriter w) {
    w.Write(Format);
    w.Write(m_soundOn);
    w.Write(m_musicOn);
    w.Write(m_tutorialOn);
    // child mode
    w.Write(m_noPurchaseModeOn);
    w.Write(m_performanceVsBatteryRatio);
    w.Write(m_tapConfirmOn);
    w.Write(m_campAutonomyOn);
    w.Write(m_playerName);
    w.Write(m_rvChaliceWatchCount);
    w.Write(m_rvChaliceWatchTime);
    w.Write(m_rvDragonSleepWatchCount);
    w.Write(m_rvDragonSleepWatchTime);
    w.Write(m_isPeppeEnabled);
    w.Write(m_preferDragonMerge);
  }

  /// <summary>
  /// Example: format-3 data gives sound, music, tutorial, no-purchase mode, the performance ratio
  /// and tap confirm from the stream. Camp autonomy is then set to true. The player name,
  /// reward-video counters and the last two flags keep their current values, which for the reader
  /// constructor are an empty name, zeros and false.
  /// </summary>
  public void Read(GGBinaryReader r) {
    int format = r.Read<int>();
    // user settings
    if (format >= 1) {
      m_soundOn = r.Read<Boolean>();
      m_musicOn = r.Read<Boolean>();
      m_tutorialOn = r.Read<Boolean>();
      m_noPurchaseModeOn = r.Read<Boolean>();
    }
    if (format >= 2) {
      m_performanceVsBatteryRatio = r.Read<Single>();
    } else {
      // Data older than format 2 gets a ratio of 1.
      m_performanceVsBatteryRatio = 1f;
    }
    if (format >= 3) {
      m_tapConfirmOn = r.Read<Boolean>();
    } else {
      m_tapConfirmOn = false;
    }
    if (format >= 4) {
      m_campAutonomyOn = r.Read<Boolean>();
    } else {
      m_campAutonomyOn = true;
    }
    if (format >= 5) {
      m_playerName = r.Read<String>();
    }
    if (format >= 6) {
      m_rvChaliceWatchCount = r.Read<int>();
      m_rvChaliceWatchTime = r.Read<Int64>();
      m_rvDragonSleepWatchCount = r.Read<int>();
      m_rvDragonSleepWatchTime = r.Read<Int64>();
    }
    if (format >= 7) {
      m_isPeppeEnabled = r.Read<Boolean>();
    }
    if (format >= 8) {
      m_preferDragonMerge = r.Read<Boolean>();
    }
  }

  /// <summary>
  /// Builds a fresh snapshot from the live managers and player rather than updating an existing
  /// instance, so callers save the returned object.
  /// </summary>
  public static SaveData_Settings GetSaveDataObject() {
    var settings = new SaveData_Settings();

    settings.m_soundOn = Singleton<AudioManager>.Instance.IsSoundOn;
    settings.m_musicOn = Singleton<MusicManager>.Instance.IsMusicOn;
    settings.m_tutorialOn = Game.TutorialOn;
    settings.m_noPurchaseModeOn = Game.NoPurchaseModeOn;
    settings.m_performanceVsBatteryRatio = Modal_Battery.GetPerformanceAsFloat();
    settings.m_tapConfirmOn = Game.TapConfirmSettingOn;
    settings.m_campAutonomyOn = Game.CampAutonomyOn;
    settings.m_playerName = BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGLeaderboardController.PlayerName;
    settings.m_rvChaliceWatchCount = Game.Instance.player.rvChaliceWatchCount;
    settings.m_rvChaliceWatchTime = Game.Instance.player.rvChaliceWatchTime;
    settings.m_rvDragonSleepWatchCount = Game.Instance.player.rvDragonSleepWatchCount;
    settings.m_rvDragonSleepWatchTime = Game.Instance.player.rvDragonSleepWatchTime;
    settings.m_preferDragonMerge = Game.PreferDragonMerge5;
    return settings;
  }

  /// <summary>
  /// Each reward-video reset call runs after that video's count and time are assigned, so it works
  /// on the loaded values rather than the previous ones.
  /// </summary>
  public void InitSettingsFromSaveData() {
    // init settings
    Game.TutorialOn = m_tutorialOn;
    Game.NoPurchaseModeOn = m_noPurchaseModeOn;
    Modal_Battery.InitPerformanceWithFloat(m_performanceVsBatteryRatio);
    Game.TapConfirmSettingOn = m_tapConfirmOn;
    Game.CampAutonomyOn = m_campAutonomyOn;
    Game.PreferDragonMerge5 = m_preferDragonMerge;
    Game.Instance.player.rvChaliceWatchCount = m_rvChaliceWatchCount;
    Game.Instance.player.rvChaliceWatchTime = m_rvChaliceWatchTime;
    Game.Instance.player.ResetRvChaliceCount();
    Game.Instance.player.rvDragonSleepWatchCount = m_rvDragonSleepWatchCount;
    Game.Instance.player.rvDragonSleepWatchTime = m_rvDragonSleepWatchTime;
    Game.Instance.player.ResetRvDragonSleepCount();
    BrataRen.MergeDragons.BrataRen.Game.EventsKind2.GGLeaderboardController.PlayerName = m_playerName;
  }

}
