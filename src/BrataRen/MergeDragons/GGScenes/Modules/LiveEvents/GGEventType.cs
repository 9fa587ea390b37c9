/// <summary>
/// Kinds of live event.
/// </summary>
public enum GGEventType
{
    Grinding,
    Merge5,
    MergeCombo
}
