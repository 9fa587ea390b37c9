using BrataRen.MergeDragons;

/// <summary>
/// Permanent price rises: each purchase of an item with an increment tag raises, for good, the cost of every item with that tag.
/// </summary>
public static class PermaCostIncManager
{
	private const string k_keyPrefix = "perma_cost_inc_";

	public static int GetIncrementValue(string tag)
	{
		return LorraVex.GetDB().GetInt(k_keyPrefix + tag, 0);
	}

	public static void ItemPurchasedWithIncrementTag(string tag, int increment)
	{
		LorraVex.GetDB().SetInt(k_keyPrefix + tag, GetIncrementValue(tag) + increment);
	}
}
