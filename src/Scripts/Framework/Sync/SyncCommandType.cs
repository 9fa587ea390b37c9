namespace BrataRen.MergeDragons
{
    // The server-side command a sync action turns into
    public enum SyncCommandType
    {
        Undefined,
        clear_file,
        save,
        patch,
        unsafe_patch,
        sequence
    }
}
