namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    /// <summary>
    /// A victory chest waits (Locked), counts down (Unlocking), then can be collected (Ready).
    /// </summary>
    public enum VictoryChestState
    {
        Locked,
        Unlocking,
        Ready
    }
}
