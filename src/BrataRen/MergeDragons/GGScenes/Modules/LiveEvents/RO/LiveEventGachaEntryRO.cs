/*
 * One gacha item with its reward id, a relative weight and a quantity; no range checks are made on
 * these values.
 */
namespace BrataRen.MergeDragons {
    public class LiveEventGachaEntryRO {
        public string RewardId { get; set; }
        public int Weight { get; set; }
        public int Quantity { get; set; }

        public LiveEventGachaEntryRO() { }

        public LiveEventGachaEntryRO(string i_rewardId, int i_weight, int i_quantity) {
            this.RewardId = i_rewardId;
            this.Weight = i_weight;
            this.Quantity = i_quantity;
        }
    }
}
