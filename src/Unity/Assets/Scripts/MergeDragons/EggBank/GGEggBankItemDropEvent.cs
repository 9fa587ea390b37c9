/// <summary>
/// What dropped an egg bank item.
/// </summary>
public enum GGEggBankItemDropEvent
{
    DailyChest,
    Kala,
    None
}
