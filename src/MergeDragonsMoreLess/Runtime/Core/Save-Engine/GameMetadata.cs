namespace BrataRen.MergeDragons.DebugTools
{
	/// <summary>
	/// The metadata saved beside a debug save (save_metadata, as JSON).
	/// </summary>
	public class GameMetadata
	{
	}
}
