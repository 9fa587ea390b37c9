/// <summary>
/// The booster the player has selected.
/// </summary>
public enum GGBoosterType
{
    ShovelSelected,
    BombSelected,
    SwapperSelected
}
