public enum RarityID
{
    Unknown,
    Common,
    Uncommon,
    Rare,
    Epic,
    Legendary,
    Mythical,
    Premium,
    Event,
}
