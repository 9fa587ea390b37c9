/// <summary>
/// Kinds of event level (the number is the level table's event type).
/// </summary>
public enum EventTypeID
{
    NONE = 0,
    Type1_ResourceCollection = 1,
    Type2_ScorePuzzle = 2
}
