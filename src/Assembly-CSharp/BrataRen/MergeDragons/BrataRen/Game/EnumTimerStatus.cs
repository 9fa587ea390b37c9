namespace BrataRen.MergeDragons
{
    /// <summary>
    ///     State of a timer kept by the TimerService.
    /// </summary>
    public enum EnumTimerStatus
    {
        STARTED,
        EXPIRED
    }
}
