namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    /// <summary>
    /// The chance that an event drops Count egg-bank eggs (egg bank drop rate data table).
    /// </summary>
    public class GGEggBankItemDropChanceData
    {
        public float Chance;
        public int Count;
    }
}
