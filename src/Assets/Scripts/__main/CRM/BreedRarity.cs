/// <summary>
/// Breed rarity filter values of event rewards: UNKNOWN means no filter.
/// </summary>
public static class BreedRarity
{
	public const RarityID UNKNOWN = RarityID.Unknown;
}
