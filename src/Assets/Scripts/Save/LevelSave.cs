/*
 * Holds one level's saved state and converts it two ways: to and from a versioned binary stream
 * through Write and Read, and to and from a keyed GGSyncObject through Export and Import. The
 * binary layout starts with Format and the map version, then appends each format's fields in
 * order. Read accepts older streams by testing the stored format number, and either sets defaults
 * or keeps initializer values for fields that stream lacks. ReadOnlyToMapVersion uses the same
 * reader but stops after the map version. Nested board, camera, goal, timer and enemy-director
 * objects serialize themselves in turn.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;

public class SaveData_Level : IBinarySerialization, ISyncObject
{
	/// <summary>
	/// Static, so a single loaded level is shared by all callers; DisposeLoadedData clears it.
	/// </summary>
	public static SaveData_Level CurrentLoadedData;

	public const int Format = 8;
	// Format 1:
	public int m_currentPoints;
	public SaveData_Board				m_boardData;
	public List<SaveData_DrawnObject>	m_drawnObjectsData;
	// Format 2:
	public SaveData_Camera				m_cameraData;
	// Format 3:
	public List<SaveData_Goal>			m_goals;
	// Format 4:
	public SaveData_Timer				m_playTimeData;
	public bool m_enemyDirector_exists;
	public SaveData_EnemyDirector		m_enemyDirector;
	public bool							m_rewardsSavedToFile;
	// Format 5:
	public int							m_mapVersion						= -1;
	public string						m_assetMapVersion					= string.Empty;
	// Format 6:
	public bool							m_levelComplete;
	// Format 7:
	public float m_timeRemaining;
	public int m_numTimePurchases;
	// END

	// constructor
	public SaveData_Level() { }

	/// <summary>
	/// Used for deserialization
	/// </summary>
	/// <param name="r">Reader for bytes</param>
	public SaveData_Level(GGBinaryReader r)
	{
		Read(r);
	}

	public SaveData_Level(GGSyncObject syncData)
	{
		Import(syncData);
	}

	/// <summary>
	/// Builds a SyncData_Level keyed by the integer values of SyncData_Level.Keys; null sub-objects
	/// are left out, while the scalar fields at the end are always written.
	/// </summary>
	public GGSyncObject Export()
	{
		SyncData_Level sync = new SyncData_Level();

		sync.SetValue((int)SyncData_Level.Keys.CurrentPoints, m_currentPoints);

		if (m_boardData != null)
		{
			sync.SetValue((int)SyncData_Level.Keys.Board, m_boardData.Export());
		}

		if (m_drawnObjectsData != null)
		{
			GGSyncObject drawnObjectsSync = new GGSyncObject();
			foreach (SaveData_DrawnObject drawnObjData in m_drawnObjectsData)
			{
				// Drawn objects with no prefab name are dropped; the rest are keyed by their guid
				// cast to int rather than by list position.
				if ((drawnObjData != null) && (!string.IsNullOrEmpty(drawnObjData.m_prefabName)))
				{
					drawnObjectsSync.SetValue((int)drawnObjData.m_guid, drawnObjData.Export());
				}
			}
			sync.SetValue((int)SyncData_Level.Keys.DrawnObjects, drawnObjectsSync);
		}

		if (m_cameraData != null)
		{
			sync.SetValue((int)SyncData_Level.Keys.Camera, m_cameraData.Export());
		}

		if (m_goals != null)
		{
			GGSyncObject goalsSync = new GGSyncObject();
			foreach (SaveData_Goal goalData in m_goals)
			{
				if (goalData != null)
				{
					goalsSync.SetValue(goalData.m_localID, goalData.Export());
				}
			}
			sync.SetValue((int)SyncData_Level.Keys.Goals, goalsSync);
		}

		if (m_playTimeData != null)
		{
			sync.SetValue((int)SyncData_Level.Keys.PlayTime, m_playTimeData.Export());
		}

		// The director is exported only when the flag is set and the object exists, so Import can
		// recover the flag from whether the key is present.
		if (m_enemyDirector_exists && m_enemyDirector != null)
		{
			sync.SetValue((int)SyncData_Level.Keys.EnemyDirector, m_enemyDirector.Export());
		}

		sync.SetValue((int)SyncData_Level.Keys.RewardsSavedToFile, m_rewardsSavedToFile);
		sync.SetValue((int)SyncData_Level.Keys.MapVersion, m_mapVersion);
		sync.SetValue((int)SyncData_Level.Keys.LevelComplete, m_levelComplete);
		sync.SetValue((int)SyncData_Level.Keys.TimeRemaining, m_timeRemaining);
		sync.SetValue((int)SyncData_Level.Keys.NumTimePurchases, m_numTimePurchases);

		sync.SetValue((int)SyncData_Level.Keys.AssetMapVersion, m_assetMapVersion);

		return sync;
	}

	/// <summary>
	/// Rebuilds the fields from a sync object; a sub-object whose key is missing keeps its current
	/// value, so on a new instance it stays null.
	/// </summary>
	public void Import(GGSyncObject syncData)
	{
		m_currentPoints = syncData.GetInt((int)SyncData_Level.Keys.CurrentPoints);

		SyncData_Board boardSync;
		if (syncData.TryGetSyncObject((int)SyncData_Level.Keys.Board, out boardSync))
		{
			m_boardData = new SaveData_Board(boardSync);
		}

		GGSyncObject drawnObjectsSync;
		if (syncData.TryGetSyncObject((int)SyncData_Level.Keys.DrawnObjects, out drawnObjectsSync))
		{
			m_drawnObjectsData = new List<SaveData_DrawnObject>();
			List<SyncData_DrawnObject> unorderedList = drawnObjectsSync.GetUnorderedList<SyncData_DrawnObject>();
			foreach (SyncData_DrawnObject drawnObjSync in unorderedList)
			{
				// Empty entries are skipped, so the list can end up shorter than the number of
				// stored keys.
				if ((drawnObjSync != null) && (!drawnObjSync.IsEmpty()))
				{
					SaveData_DrawnObject drawnObj = new SaveData_DrawnObject(drawnObjSync);
					m_drawnObjectsData.Add(drawnObj);
				}
			}
		}
		else
		{
			UnityEngine.Debug.LogWarning("Drawn objects not found in level data import!!");
		}

		SyncData_Camera cameraSync;
		if (syncData.TryGetSyncObject((int)SyncData_Level.Keys.Camera, out cameraSync))
		{
			m_cameraData = new SaveData_Camera(cameraSync);
		}

		GGSyncObject goalsSync;
		if (syncData.TryGetSyncObject((int)SyncData_Level.Keys.Goals, out goalsSync))
		{
			m_goals = new List<SaveData_Goal>();
			List<SyncData_Goal> unorderedGoalSync = goalsSync.GetUnorderedList<SyncData_Goal>();
			foreach (SyncData_Goal goalData in unorderedGoalSync)
			{
				SaveData_Goal goal = new SaveData_Goal(goalData);
				m_goals.Add(goal);
			}
		}

		SyncData_Timer playTimeSync;
		if (syncData.TryGetSyncObject((int)SyncData_Level.Keys.PlayTime, out playTimeSync))
		{
			m_playTimeData = new SaveData_Timer(playTimeSync);
		}

		SyncData_EnemyDirector enemyDirSync;
		m_enemyDirector_exists = syncData.TryGetSyncObject((int)SyncData_Level.Keys.EnemyDirector, out enemyDirSync);
		if (m_enemyDirector_exists)
		{
			m_enemyDirector = new SaveData_EnemyDirector(enemyDirSync);
		}

		m_rewardsSavedToFile = syncData.GetBool((int)SyncData_Level.Keys.RewardsSavedToFile);
		m_mapVersion = syncData.GetInt((int)SyncData_Level.Keys.MapVersion);
		m_levelComplete = syncData.GetBool((int)SyncData_Level.Keys.LevelComplete);
		m_timeRemaining = syncData.GetFloat((int)SyncData_Level.Keys.TimeRemaining);
		m_numTimePurchases = syncData.GetInt((int)SyncData_Level.Keys.NumTimePurchases);
		m_assetMapVersion = syncData.GetString((int)SyncData_Level.Keys.AssetMapVersion);
	}

	/// <summary>
	/// Drops the static reference before collecting, so the old level data can be reclaimed if
	/// nothing else holds it.
	/// </summary>
	public static void DisposeLoadedData()
	{
		CurrentLoadedData = null;
		Globals.GarbageCollect();
	}

	/// <summary>
	/// Writes fields in exactly the order Read consumes them: format, map version, points, board,
	/// drawn objects, camera, goals, format 4 block, level-complete flag, timer fields, asset map
	/// version. Adding or moving a field needs a new Format value and a matching branch in Read.
	/// </summary>
	public void Write(GGBinaryWriter w)
	{
		w.Write(SaveData_Level.Format);			// int -> bytes
		w.Write(m_mapVersion);
		w.Write(m_currentPoints);				// int -> bytes
		
		m_boardData.Write(w);				// struct serialize board

		// write number of drawn items
		w.Write(m_drawnObjectsData.Count);

		// structs serialize each drawn item
		foreach (SaveData_DrawnObject drawn in m_drawnObjectsData)
		{
			drawn.Write(w);
		}

		// format 2
		m_cameraData.Write(w);					// struct serialize camera

		// format 3
		w.Write(m_goals.Count);
		foreach (SaveData_Goal goal in m_goals)
		{
			goal.Write(w);
		}

		// format 4.
		m_playTimeData.Write(w);
		// The flag comes before the director so Read knows whether a director record follows.
		w.Write(m_enemyDirector_exists);
		if (m_enemyDirector_exists)
		{
			m_enemyDirector.Write(w);
		}
		w.Write(m_rewardsSavedToFile);

		// format 6
		w.Write(m_levelComplete);

		// format 7
		w.Write(m_timeRemaining);
		w.Write(m_numTimePurchases);
		
		// format 8
		w.Write(m_assetMapVersion);
	}

	/// <summary>
	/// Reads only the format and map version and leaves the reader just past them; for a format
	/// below 5 it returns whatever m_mapVersion already held, which is -1 on a new instance.
	/// </summary>
	public int ReadOnlyToMapVersion(GGBinaryReader r)
	{
		Read(r, true);
		return m_mapVersion;
	}

	/// <summary>
	/// Called by a constructor to populate the instance values.
	/// </summary>
	/// <param name="r">Reader that gives you access to the raw bytes.</param>
	public void Read(GGBinaryReader r)
	{
		Read(r, false);
	}

	/// <summary>
	/// Each block is read only when the stored format reaches the version that added it, so a
	/// format 3 stream stops after the goals and then takes defaults for the format 4, 6 and 7
	/// fields.
	/// </summary>
	private void Read(GGBinaryReader r, bool stopAfterMapVersionObtained)
	{
		int fmt = r.Read<int>();

		// format 5 - player level map
		if (fmt >= 5)
		{
			m_mapVersion = r.Read<int>();
		}

		// If we're only trying to load the map version, stop here.
		if (stopAfterMapVersionObtained)
		{
			return;
		}

		if (fmt >= 1)
		{
			m_currentPoints = r.Read<int>();

			m_boardData = new SaveData_Board(r);

			int numDrawn = r.Read<int>();
			m_drawnObjectsData = new List<SaveData_DrawnObject>();

			for (int i = 0; i < numDrawn; ++i)
			{
				m_drawnObjectsData.Add(new SaveData_DrawnObject(r));
			}
		}

		// format 2 or more
		if (fmt >= 2)
		{
			m_cameraData = new SaveData_Camera(r);
		}

		// The list is always created, so it is empty rather than null for streams before format 3.
		m_goals = new List<SaveData_Goal>();

		// format 3
		if (fmt >= 3)
		{
			int numGoals = r.Read<int>();
			for (int ig = 0; ig < numGoals; ++ig)
			{
				// At the first goal that throws, the goals read so far are kept and the loop ends;
				// with 5 expected goals and a failure at index 2, two goals remain.
				try
				{
					m_goals.Add(new SaveData_Goal(r));
				}
				catch (Exception err)
				{
					string errMsg = "Error loading goals for this level. Expected " + numGoals + " goals, but only found " + ig + ".\nWill let the rest of the goals reset to default data.";
					GuiManager.ErrorMessage(err, errMsg);
					break;
				}
			}
		}

		// format 4
		// If the level has this data, try to read it. Otherwise, we'll just use default.
		if (fmt >= 4)
		{
			TryLoadFormat_4_Data(r);
		}
		else
		{
			FailedToLoadFormat_4_Data_UseDefaults();
		}

		// format 6
		// If the level has this data, try to read it. Otherwise, we'll just use default.
		if (fmt >= 6)
		{
			TryLoadFormat_6_Data(r);
		}
		else
		{
			FailedToLoadFormat_6_Data_UseDefaults();
		}

		// format 7
		if (fmt >= 7)
		{
			m_timeRemaining = r.Read<float>();
			m_numTimePurchases = r.Read<int>();
		}
		else
		{
			// A stream before format 7 gets -1 for time remaining and zero purchases.
			m_timeRemaining = -1;
			m_numTimePurchases = 0;
		}

		// format 8
		if (fmt >= 8)
		{
			// Streams below format 8 skip this, so the field keeps its empty-string initializer.
			m_assetMapVersion = r.Read<string>();
		}
	}

	/// <summary>
	/// Any exception in this block replaces the timer and director flag with defaults, even if part
	/// of the block was already read.
	/// </summary>
	private void TryLoadFormat_4_Data(GGBinaryReader r)
	{
		try
		{
			m_playTimeData = new SaveData_Timer(r);

			m_enemyDirector_exists = r.Read<bool>();
			if (m_enemyDirector_exists)
			{
				m_enemyDirector = new SaveData_EnemyDirector(r);
			}

			m_rewardsSavedToFile = r.Read<bool>();
		}
		catch (Exception err)
		{
			GuiManager.ErrorMessage(err, "Failed to load Format 4 data for current level. Using default values.");
			FailedToLoadFormat_4_Data_UseDefaults();
		}
	}

	/// <summary>
	/// The timer comes from a new Timer's save data; the director flag follows whatever director
	/// object is already held, which is false on a new instance.
	/// </summary>
	private void FailedToLoadFormat_4_Data_UseDefaults()
	{
		Timer t = new Timer();
		m_playTimeData = t.GetSaveDataObject();
		m_enemyDirector_exists = m_enemyDirector != null;
	}

	private void TryLoadFormat_6_Data(GGBinaryReader r)
	{
		try
		{
			m_levelComplete = r.Read<bool>();
		}
		catch (Exception err)
		{
			GuiManager.ErrorMessage(err, "Failed to load Format 6 data for current level. Using default values.");
			FailedToLoadFormat_6_Data_UseDefaults();
		}
	}

	private void FailedToLoadFormat_6_Data_UseDefaults()
	{
		m_levelComplete = false;
	}
}
