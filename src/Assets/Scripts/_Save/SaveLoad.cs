/*
 * Static save helpers: a warning popup whose confirm action wipes local binary saves, clears sync
 * data if enabled and reloads from save; a flag pair where either being true disables saving; and
 * code that appends rewards to the stored bring-home list.
 */
using UnityEngine;
using System.Collections.Generic;
using BrataRen.MergeDragons.Saving;
using BrataRen.MergeDragons;

using BrataRen.MergeDragons.UI;
using System;

public class SaveLoad
{

	public static bool DISABLE_SAVE_FOR_SAVE_DELETION = false;

	/// <summary>
	/// Built on the first DELETE_ALL_SAVES call and reused by later popups.
	/// </summary>
	private static System.Action cll;

	public static void DELETE_ALL_SAVES()
	{
		string title = "WARNING!";
		string desc = "Do you want to delete ALL SAVE DATA? This includes your balance of currencies!";
		string buttonLabel = "DELETE SAVES";
		bool closeOnClick = true;
		if(cll == null)
        {
			cll = DELETE_ALL_SAVES_CONFIRMED;
        }
		
		PopupManager.Show(ModalGeneric2ButtonDefinition.Presets.Simple2Button(title, desc, buttonLabel, closeOnClick, cll), PopupAdditionMode.STACK);
	}

	/// <summary>
	/// Starts true, so SAVE_DISABLED reads true until this flag is set false.
	/// </summary>
	public static bool GameRecompiled_SAVE_DISABLED = true;
	public static bool SAVE_DISABLED { get
		{
			return DISABLE_SAVE_FOR_SAVE_DELETION || GameRecompiled_SAVE_DISABLED;
		} }

	private static void DELETE_ALL_SAVES_CONFIRMED()
	{
		GGSaveLoad.localManager.DeleteAllBinaryFiles();
		if(GGSyncManager.IsEnabled)
		{
			GGSyncManager.Instance.ClearAllData();
		}
		// Runs after both stores are emptied, so the reload sees the wiped state.
		Game.Instance.ReloadFromSave();
	}

	public static void ProcessRewardObjectForSave(DrawnObject obj)
	{
		if (obj.IsAMonster)
		{
            obj.AsMonster.m_currentLevelID = string.Empty;
		}
	}

	public static SaveData_DrawnObject AddItemToSavedBringHomeRewards(string prefabName)
	{
        MatchObjectDefinition def = MatchObjectDefinition.Definitions[prefabName];
        SaveData_DrawnObject saveObj = DrawnObject.Create_SaveData(def);
        AddItemToSavedBringHomeRewards(saveObj);
		return saveObj;
	}
	public static void AddItemToSavedBringHomeRewards(SaveData_DrawnObject reward)
	{
		var dataToBank = GGSaveLoad.LoadBringHomeData();

		// A missing record or list starts a fresh one; the loot button count is then set to the
		// new list length before the whole record is written back.
		if (dataToBank == null || dataToBank.m_drawnObjectsData == null)
		{
			dataToBank = new SaveData_BringHome();
			dataToBank.m_drawnObjectsData = new List<SaveData_DrawnObject>();
		}


		dataToBank.m_drawnObjectsData.Add(reward);

		Component_NGUI_LevelLootWorldButton.CurrentLevelRewardCount =dataToBank.m_drawnObjectsData.Count;

		GGSaveLoad.SaveBringHomeData(dataToBank);
	}
}
