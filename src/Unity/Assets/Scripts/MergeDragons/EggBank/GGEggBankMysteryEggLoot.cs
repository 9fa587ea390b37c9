namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    /// <summary>
    /// A loot rolled from a mystery egg: what and how many.
    /// </summary>
    public class GGEggBankMysteryEggLoot
    {
        public string prefabId;
        public int count;
    }
}
