/*
 * Sync object type with a three-entry Keys enum, valued 0 to 2.
 */
using BrataRen.MergeDragons;

public class SyncData_ObjectDefState : GGSyncObject
{
	public enum Keys
	{
		DISCOVERED_ITEMS,
		JUST_DISCOVERED_ITEMS,
		EVER_TAPPED_FOR_TAPARROWS,
	}
}
