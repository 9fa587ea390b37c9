/// <summary>
/// The currencies the player holds.
/// </summary>
public enum CurrencyID
{
    Premium,
    Emblems,
    Stone,
    Energy,
    Life,
    Booster_Shovel,
    Booster_Bomb,
    Booster_Swapper,
    Rewarded
}
