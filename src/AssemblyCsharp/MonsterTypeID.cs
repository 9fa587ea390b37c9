public enum MonsterTypeID
{
    NONE,
    RANDOM,
    Harvester,
    Trophy,
    Defender,
    Zoomer,
}
