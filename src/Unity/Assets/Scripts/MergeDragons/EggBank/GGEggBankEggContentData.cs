namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    /// <summary>
    /// One possible content of an egg-bank egg slot (egg bank content data table).
    /// </summary>
    public class GGEggBankEggContentData
    {
        public string Type;
        public SpecialSelector Selector;
        public float Chance;
    }
}
