using BrataRen.MergeDragons;

public class SyncData_ObjectDefState : GGSyncObject
{
	public enum Keys
	{
		DiscoveredItems,
		JustDiscoveredItems,
		EverTappedForTapArrows,
	}
}
