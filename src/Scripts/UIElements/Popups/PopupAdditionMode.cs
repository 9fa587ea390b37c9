namespace BrataRen.MergeDragons.UI
{
	// How PopupManager.Show places a new popup among those waiting.
	public enum PopupAdditionMode
	{
		STACK,      // shown now; the one showing is hidden and comes back after
		REPLACE,    // shown now instead of the one showing
		ENQUEUE     // shown after every popup already waiting
	}
}
