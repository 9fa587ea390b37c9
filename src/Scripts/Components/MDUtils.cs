namespace BrataRen.MergeDragons
{
	public class MDUtils
	{
		// A chest whose tap costs gems: it stays shut until they are paid.
		public static bool IsGemLockedChest(DrawnObject obj)
		{
			return obj.Definition.OnTapGemCost > 0 && (obj.HasCategory(CategoryID.EggChests) || obj.HasCategory(CategoryID.NestVaults));
		}
	}
}
