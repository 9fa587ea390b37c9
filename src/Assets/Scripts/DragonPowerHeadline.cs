// The dragon power headline styles under the names DrawnObject compares its style with.
public static class DragonPowerHeadline
{
    public const DragonPowerHeadlineStyleID Instant = DragonPowerHeadlineStyleID.Instant;
}
