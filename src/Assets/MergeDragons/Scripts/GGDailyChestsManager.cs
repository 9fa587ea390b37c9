namespace BrataRen.MergeDragons
{
    /// <summary>
    /// The daily chest plinth: one chest a day, each day's chest taken in turn from the daily chest table.
    /// </summary>
    public static class GGDailyChestsManager
    {
        private const int k_secondsBetweenChests = 24 * 60 * 60;
        private const string k_lastClaimKey = "daily_chest_last_claim";
        private const string k_totalReceivedKey = "daily_chests_received";

        // The chest's prefab when one is waiting (and it is now claimed); null when the day's chest was already taken.
        public static string TryClaimChest()
        {
            if (DailyChestDefinition.Definitions.Count == 0)
            {
                return null;
            }

            int lastClaim = LorraVex.GetDB().GetInt(k_lastClaimKey, 0);
            int now = TimeUtils.GetEpochTimestamp();
            if (lastClaim > 0 && now - lastClaim < k_secondsBetweenChests)
            {
                return null;
            }

            int received = LorraVex.GetDB().GetInt(k_totalReceivedKey, 0);
            string chestId = DailyChestDefinition.GetChestDefinitionAfterDays(received).ChestId;
            LorraVex.GetDB().SetInt(k_totalReceivedKey, received + 1);
            LorraVex.GetDB().SetInt(k_lastClaimKey, now);
            return chestId;
        }

        // Cheat: the next chest is waiting now.
        public static void FastForwardToNextChest()
        {
            LorraVex.GetDB().SetInt(k_lastClaimKey, 0);
        }
    }
}
