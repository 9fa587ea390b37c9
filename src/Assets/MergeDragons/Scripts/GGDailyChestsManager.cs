namespace BrataRen.MergeDragons
{
    /// <summary>
    /// The daily chest plinth: one chest a day, each day's chest taken in turn from the daily chest table.
    /// Its state is the player's: SyncData_Player's TimeOfLastDailyChest and TotalDailyChestsReceived.
    /// </summary>
    public static class GGDailyChestsManager
    {
        private const int k_secondsBetweenChests = 24 * 60 * 60;

        private static ulong s_timeOfLastDailyChest;
        private static int s_totalDailyChestsReceived;

        public static void OnLoad(SaveData_PlayerData data)
        {
            s_timeOfLastDailyChest = data.m_timeOfLastDailyChest;
            s_totalDailyChestsReceived = data.m_totalDailyChestsReceived;
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            data.m_timeOfLastDailyChest = s_timeOfLastDailyChest;
            data.m_totalDailyChestsReceived = s_totalDailyChestsReceived;
        }

        // The chest's prefab when one is waiting (and it is now claimed); null when the day's chest was already taken.
        public static string TryClaimChest()
        {
            if (DailyChestDefinition.Definitions.Count == 0)
            {
                return null;
            }

            ulong now = (ulong)TimeUtils.GetEpochTimestamp();
            if (s_timeOfLastDailyChest > 0 && now - s_timeOfLastDailyChest < k_secondsBetweenChests)
            {
                return null;
            }

            string chestId = DailyChestDefinition.GetChestDefinitionAfterDays(s_totalDailyChestsReceived).ChestId;
            s_totalDailyChestsReceived++;
            s_timeOfLastDailyChest = now;
            return chestId;
        }

        // Cheat: the next chest is waiting now.
        public static void FastForwardToNextChest()
        {
            s_timeOfLastDailyChest = 0;
        }
    }
}
