/*
 * Lists the field keys for a synced object label's text.
 */
using BrataRen.MergeDragons;

public class SyncData_ObjectLabelComponent : GGSyncObject
{
	public enum Keys
	{
		LabelText,		// string
	}
}
