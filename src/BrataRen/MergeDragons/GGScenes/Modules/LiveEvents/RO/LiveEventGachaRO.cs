/*
 * Maps keys to gacha tiers. The parameterless constructor starts with an empty map, while the
 * other stores the given dictionary as passed.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class LiveEventGachaRO
    {
        public Dictionary<string, LiveEventGachaTierRO> GachaTierMap { get; set; }

        public LiveEventGachaRO() {
            this.GachaTierMap = new Dictionary<string, LiveEventGachaTierRO>();
        }

        public LiveEventGachaRO(Dictionary<string, LiveEventGachaTierRO> i_gachaTierMap) {
            this.GachaTierMap = i_gachaTierMap;
        }
    }
}
