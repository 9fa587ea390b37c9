/*
 * One reward tier as built by GGEventDefinition.InitRewards, with a zero-based level.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons {
    [JsonObject]
    public class GGEventRewardTier {
        public int level;
        /// <summary>
        /// Cumulative points needed to finish this tier; pointsInTier is the gap from the previous
        /// tier's threshold.
        /// </summary>
        public int scoreThreshold;
        public string rewardId;
        public int pointsInTier;

        public GGEventRewardTier() { }

        public GGEventRewardTier(int level, int scoreThreshold, string rewardId, int pointsInTier) {
            this.level = level;
            this.scoreThreshold = scoreThreshold;
            this.rewardId = rewardId;
            this.pointsInTier = pointsInTier;    
        }
    }
}
