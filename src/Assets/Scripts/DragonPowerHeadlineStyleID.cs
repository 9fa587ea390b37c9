// How a gain in dragon power is announced: at once over the dragon, or as the overall change once merging settles.
public enum DragonPowerHeadlineStyleID
{
    Instant,
    OverallDelta
}
