/// <summary>
/// Steps of the win screen's time tally.
/// </summary>
public enum TimeTallySateID
{
    PlayerTimeTickUp,
    TimeQualityStamp,
    NewTimeRecord,
    DelayBeforeTransToPoints,
    NONE
}
