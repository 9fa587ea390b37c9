/*
 * Reward data for an event. Tiers is left null by the first two constructors, and
 * GGEventDefinition.InitRewards enumerates it without a check, so it must be set first.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class LiveEventRewardRO
    {
        public string ID { get; set; }

        public List<LiveEventRewardTierRO> Tiers { get; set; }

        public LiveEventRewardRO() { }

        public LiveEventRewardRO(string i_id) {
            this.ID = i_id;
        }

        public LiveEventRewardRO(string i_id, List<LiveEventRewardTierRO> i_tiers) {
            this.ID = i_id;
            this.Tiers = i_tiers;
        }
    }
}
