/*
 * Holds a progress-bar snapshot for a live event, which GGEventDefinition.GetEventProgress fills
 * with the level, tier span, progress within the span and the tier's reward id.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class GGEventProgress
    {
        public int level;
        public int pointsInCurrentTier;
        public int progressInCurrentTier;
        public string rewardId;
        
        // relative progress, from 0 to 1
        public float relativeProgressInCurrentTier {
            // Float division: 80 of 150 gives about 0.533. A zero span gives NaN or infinity, not
            // an exception.
            get { return progressInCurrentTier / (float)pointsInCurrentTier; }
        }

        public GGEventProgress() { }

        public GGEventProgress(int level, int pointsInCurrentTier, int progressInCurrentTier, string rewardId) {
            this.level = level;
            this.pointsInCurrentTier = pointsInCurrentTier;
            this.progressInCurrentTier = progressInCurrentTier;
            this.rewardId = rewardId;
        }
    }
}
