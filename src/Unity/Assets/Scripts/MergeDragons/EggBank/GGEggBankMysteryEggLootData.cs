namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    /// <summary>
    /// One possible loot of a mystery egg, with its weight and drop count range (mystery item data table).
    /// </summary>
    public class GGEggBankMysteryEggLootData
    {
        public string saveId;
        public string prefabId;
        public int weight;
        public RangeI rangeDrop;
    }
}
