namespace BrataRen.MergeDragons
{
    // How a sync action reaches the game state: at once, queued for the next flush, or only locally (no server)
    public enum SyncType
    {
        Synchronous,
        Asynchronous,
        Offline
    }
}
