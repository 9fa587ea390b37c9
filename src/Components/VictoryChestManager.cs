using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons.BrataRen.Game.RetentionChests.Victory
{
    /// <summary>
    /// The victory chest room: its slots, one chest unlocking at a time, collecting, and the chest tier levels award.
    /// Its slots are the player's: kept in SaveData_PlayerData under SyncData_Player's VictoryChestsInventory.
    /// </summary>
    public static class VictoryChestManager
    {
        public const int chestCount = 3;

        // Stars from which levels award the next chest tier.
        private static readonly int[] k_tierStarThresholds = { 0, 100, 300 };

        public static event Action UpdatedChests;

        private static VictoryChestVO[] s_chestsInventory;

        public static VictoryChestVO[] chestsInventory
        {
            get
            {
                if (s_chestsInventory == null)
                    OnLoad(null);
                return s_chestsInventory;
            }
        }

        public static bool FeatureIsActive()
        {
            return MergeDragonsAppConfig.RETENTION_CHESTS_ENABLED;
        }

        public static int GetCurrentTierIndex()
        {
            int stars = LevelDataManager.TotalStarsEarned;
            int tier = 0;
            for (int i = 0; i < k_tierStarThresholds.Length; i++)
            {
                if (stars >= k_tierStarThresholds[i])
                    tier = i;
            }
            return tier;
        }

        public static int NumberOfOccupiedSlots()
        {
            int count = 0;
            foreach (VictoryChestVO chest in chestsInventory)
            {
                if (chest.IsNotEmpty())
                    count++;
            }
            return count;
        }

        public static bool IsThereFreeSpace()
        {
            return NumberOfOccupiedSlots() < chestCount;
        }

        public static string FormatTimeSpanWithUnits(TimeSpan timeSpan)
        {
            return GGEventDefinition.FormatTimeSpanWithUnits(timeSpan);
        }

        // A won chest goes into the first empty slot (and starts unlocking when no other chest does); false when every slot is taken.
        public static bool AddChest(string chestPrefabName)
        {
            for (int i = 0; i < chestCount; i++)
            {
                if (chestsInventory[i].IsNotEmpty())
                    continue;
                chestsInventory[i] = new VictoryChestVO { m_chestPrefabName = chestPrefabName };
                StartNextUnlock();
                Save();
                return true;
            }
            return false;
        }

        // The player takes the chest of a slot; with emptySlot the slot is freed and the next chest starts unlocking.
        public static void CollectChest(int index, bool emptySlot)
        {
            VictoryChestVO chest = chestsInventory[index];
            if (!chest.IsNotEmpty())
                return;

            if (!emptySlot)
            {
                GGAnalyticsHelper.SendRewardChestEvent("victory", "collected", chest.m_chestPrefabName, index, -1);
                return;
            }

            chestsInventory[index] = new VictoryChestVO();
            StartNextUnlock();
            Save();
        }

        public static void DeleteChestsInventory()
        {
            s_chestsInventory = new VictoryChestVO[chestCount];
            for (int i = 0; i < chestCount; i++)
                s_chestsInventory[i] = new VictoryChestVO();
            if (UpdatedChests != null)
                UpdatedChests();
        }

        // Only one chest counts down at a time: when none does, the first waiting one starts.
        private static void StartNextUnlock()
        {
            foreach (VictoryChestVO chest in chestsInventory)
            {
                if (chest.IsNotEmpty() && chest.m_hasStartedUnlocking && !chest.IsReady())
                    return;
            }
            foreach (VictoryChestVO chest in chestsInventory)
            {
                if (chest.IsNotEmpty() && !chest.m_hasStartedUnlocking)
                {
                    chest.m_hasStartedUnlocking = true;
                    chest.m_timeUnlockStarted = DateTime.UtcNow;
                    return;
                }
            }
        }

        public static void OnLoad(SaveData_PlayerData data)
        {
            List<SaveData_VictoryChest> saved = data != null ? data.m_victoryChests : null;
            s_chestsInventory = new VictoryChestVO[chestCount];
            for (int i = 0; i < chestCount; i++)
                s_chestsInventory[i] = (saved != null && i < saved.Count) ? saved[i].ToVictoryChestVO() : new VictoryChestVO();
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            data.m_victoryChests = new List<SaveData_VictoryChest>();
            foreach (VictoryChestVO chest in chestsInventory)
            {
                data.m_victoryChests.Add(new SaveData_VictoryChest
                {
                    m_chestPrefabName = chest.m_chestPrefabName ?? string.Empty,
                    m_timeUnlockStarted = chest.m_hasStartedUnlocking ? chest.m_timeUnlockStarted.ToFileTimeUtc() : 0,
                    m_hasStartedUnlocking = chest.m_hasStartedUnlocking
                });
            }
        }

        private static void Save()
        {
            GGSaveLoad.SavePlayerData(SaveData_PlayerData.GetSaveDataObject());

            if (UpdatedChests != null)
                UpdatedChests();
        }
    }
}
