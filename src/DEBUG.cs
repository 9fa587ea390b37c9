// The debug switches: off in play, flipped by the console commands.
public static class DEBUG
{
	public static bool AllowCrashIntoDataLoading;
	public static bool CameraBoundsUnlocked;
	public static bool CameraDebugCoordsEnabled;
	public static bool CameraDebugStateEnabled;
	public static bool CheckErrors_ThisIsASlowOperation;
	public static bool DisableMatching;
	public static bool EnemiesOff;
	public static bool ForceAllMonstersToRelax;
	public static bool ForceAllMonstersToSleep;
	public static bool PrintClickedObjects;
	public static bool PrintCurrencyCapUpdates;
	public static bool PrintDebugLogMessages;
	public static bool PrintGoalsOnLoad;
	public static bool PrintHarvestableCount;
	public static bool PrintLootTables;
	public static bool PrintObjectCreationTimes;
	public static bool PrintObjectDestruction;
	public static bool PrintSaveLoadMessages;
	public static bool SkipApplicationPauseEventInEditor;
	public static bool Tips_AllowRepeats;
	public static bool UnlockAllLevels;
}
