/*
 * Lists the single field key for synced permanent cost increments.
 */
using BrataRen.MergeDragons;

public class SyncData_PermaCostIncs : GGSyncObject
{
	public enum Keys
	{
		PermaIncrements,
	}
}
