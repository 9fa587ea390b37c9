namespace BrataRen.MergeDragons
{
    public interface ISyncCommand
    {
        SyncCommandType ActionID { get; }
    }
}
