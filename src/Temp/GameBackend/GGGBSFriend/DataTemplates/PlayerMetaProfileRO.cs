namespace BrataRen.MergeDragons
{
    /// <summary>
    /// A player's game stats as shown to friends.
    /// </summary>
    public class PlayerMetaProfileRO
    {
        public PlayerMetaProfileRO(int starCount, int dragonPower, int score, int dragonsDiscovered, string bestLevelId)
        {
            StarCount = starCount;
            DragonPower = dragonPower;
            Score = score;
            DragonsDiscovered = dragonsDiscovered;
            BestLevelId = bestLevelId;
        }

        public int StarCount { get; set; }
        public int DragonPower { get; set; }
        public int Score { get; set; }
        public int DragonsDiscovered { get; set; }
        public string BestLevelId { get; set; }
    }
}
