using System;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    /// <summary>
    /// A slot of the victory chest room: the chest in it (none when empty) and when its unlock countdown started.
    /// </summary>
    public class VictoryChestVO
    {
        public string m_chestPrefabName;
        public DateTime m_timeUnlockStarted;
        public bool m_hasStartedUnlocking;

        public bool IsNotEmpty()
        {
            return !string.IsNullOrEmpty(m_chestPrefabName);
        }

        // How long the chest's definition says it takes to unlock.
        public TimeSpan TimeToUnlockFromDefinition()
        {
            return TimeSpan.FromSeconds(MatchObjectDefinition.Definitions[m_chestPrefabName].TimedUnlockSeconds);
        }

        private TimeSpan GetTimeRemaining()
        {
            TimeSpan left = m_timeUnlockStarted + TimeToUnlockFromDefinition() - DateTime.UtcNow;
            return left > TimeSpan.Zero ? left : TimeSpan.Zero;
        }

        public VictoryChestState GetState()
        {
            if (!m_hasStartedUnlocking)
                return VictoryChestState.Locked;
            return GetTimeRemaining() > TimeSpan.Zero ? VictoryChestState.Unlocking : VictoryChestState.Ready;
        }

        // Its countdown has started (it may be over).
        public bool IsUnlocking()
        {
            return m_hasStartedUnlocking;
        }

        public bool IsReady()
        {
            return GetState() == VictoryChestState.Ready;
        }

        public string GetFormattedTimeRemaining()
        {
            return VictoryChestManager.FormatTimeSpanWithUnits(GetTimeRemaining());
        }

        public float GetRemainingTimePercentage()
        {
            double total = TimeToUnlockFromDefinition().TotalSeconds;
            return total <= 0 ? 0f : (float)(GetTimeRemaining().TotalSeconds / total);
        }
    }
}
