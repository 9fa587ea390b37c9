public enum RarityID
{
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary,
    Mythical,
    Premium,
    Event,
}
