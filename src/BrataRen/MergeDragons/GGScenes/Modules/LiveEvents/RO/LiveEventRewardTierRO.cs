namespace BrataRen.MergeDragons
{
    public class LiveEventRewardTierRO
    {
        /// <summary>
        /// A cumulative score threshold; InitRewards subtracts the previous tier's value from it to
        /// get the tier's span.
        /// </summary>
        public int Tier { get; set; }
        public string RewardObjectID { get; set; }

        public LiveEventRewardTierRO() { }

        public LiveEventRewardTierRO(int i_tier, string i_rewardObjectID) {
            this.Tier = i_tier;
            this.RewardObjectID = i_rewardObjectID;
        }
    }
}
