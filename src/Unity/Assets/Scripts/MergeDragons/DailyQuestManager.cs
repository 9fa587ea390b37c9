/*
 * Runs the repeating camp quest: it loads quest rows from a sheet and holds the live DailyQuest
 * state, either new or restored from save. On each camp entry it decides whether to enable the
 * feature, spawn the ship and roll a quest, or refresh or restore the smart timed shop.
 * ChooseNewQuest filters rows by the player's won-level count, drops the previous quest when
 * others qualify, and makes a weighted pick. CollectAvailableItemsFromCamp flies live requested
 * items to the ship and counts each only when its tween lands, and CompleteQuest spawns reward
 * rucksacks, an optional bonus and egg drops, then clears the active quest. Most getters read
 * quest.activeQuestInfo and so expect HasQuest to be true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BrataRen.MergeDragons
{
    public class DailyQuestManager
    {
        public const string DATA_FILE_NAME = "_Data_DailyQuests";

        /// <summary>
        /// Rows in sheet order; ChooseNewQuest copies this list for filtering and falls back to its
        /// first entry when no row fits the player's level.
        /// </summary>
        private readonly List<DailyQuestData> allData = new List<DailyQuestData>();
        /// <summary>
        /// Lookup by questId, used to remove the previous quest from the candidate pool;
        /// Dictionary.Add makes a duplicate questId in the sheet throw during construction.
        /// </summary>
        private readonly Dictionary<string, DailyQuestData> dataById = new Dictionary<string, DailyQuestData>();

        /// <summary>
        /// Builds a fresh quest state whose enabled flag comes from the app config, then indexes
        /// every sheet row.
        /// </summary>
        public DailyQuestManager(ExcelTextDatabase excelData)
        {
            quest = new DailyQuest(MergeDragonsAppConfig.DAILY_QUEST_ENABLED);

            foreach (var row in excelData.Rows)
            {
                var data = new DailyQuestData(row);
                allData.Add(data);
                dataById.Add(data.questId, data);
            }
        }

        /// <summary>
        /// Restores quest state from save data; the sheet rows are indexed the same way as for a
        /// new state.
        /// </summary>
        public DailyQuestManager(ExcelTextDatabase excelData, SaveData_DailyQuest saveData)
        {
            quest = new DailyQuest(saveData);

            foreach (var row in excelData.Rows)
            {
                var data = new DailyQuestData(row);
                allData.Add(data);
                dataById.Add(data.questId, data);
            }
        }

        public DailyQuest quest { get; private set; }

        /// <summary>
        /// Null-safe check, unlike the other members, which use quest directly.
        /// </summary>
        public bool IsEnabled()
        {
            if (quest == null)
            {
                return false;
            }

            return quest.isEnabled;
        }

        private static Vector3 k_KalaSpawnPoint = new Vector3(5.6f, 5.9f, 0f);
        /// <summary>
        /// OnEnterCamp increments the entry counter before CanEnable reads it, so with this value
        /// the first entry gives 1 and fails, and the second gives 2 and can enable the feature if
        /// hasFeature is set.
        /// </summary>
        private const int DAILY_QUEST_CAMP_ENTRY_REQUIREMENT = 2;

        public bool CanEnable()
        {
            return quest.numOfTimesPlayerEnteredCamp >= DAILY_QUEST_CAMP_ENTRY_REQUIREMENT && quest.hasFeature;
        }

        public void Enable()
        {
            quest.isEnabled = true;
        }

        /// <summary>
        /// forceSpawn reruns the enabling path even when already enabled, which spawns another ship
        /// and rolls a new quest; when the feature is off and CanEnable fails, the entry only bumps
        /// the counter and the shop is neither generated nor loaded.
        /// </summary>
        public void OnEnterCamp(bool forceSpawn)
        {
            quest.numOfTimesPlayerEnteredCamp++;

            if (!IsEnabled() || forceSpawn)
            {
                if (CanEnable())
                {
                    Enable();
                    SpawnShip();
                    ChooseNewQuest();
                    Component_NGUI_TimedShopMenu.GenerateItemsForSmartTimedShop();

                    // activeQuestInfo was just set by ChooseNewQuest, so its quest id is available
                    // for the analytics event.
                    GGAnalyticsHelper.SendDailyQuestEvent(quest.activeQuestInfo.questId, "visible");
                }
            }
            else
            {
                // Check for refresh
                if (ShouldRefresh())
                {
                    // A due refresh rolls a new quest and regenerates shop stock; otherwise the
                    // shop keeps the stock stored in the save.
                    ChooseNewQuest();
                    Component_NGUI_TimedShopMenu.GenerateItemsForSmartTimedShop();
                }
                else
                {
                    Component_NGUI_TimedShopMenu.LoadItemsForSmartTimedShopFromSave();
                }
            }
        }

        private void SpawnShip()
        {
            var ship = DrawnObject.Create("Kala_Ship", null, -0.5f);

            ship.SetRootPosition(k_KalaSpawnPoint);

            ship.Root.GetComponent<Component_DailyQuest_Ship>().SpawnAnimation();
        }

        public bool ShouldRefresh()
        {
            // The epoch value marks a quest state that has never been refreshed, so the first
            // check forces a refresh.
            if (quest.lastRefreshTime == new DateTime(1970, 1, 1))
            {
                return true;
            }

            var curTime = GGDate.UtcNow();
            // Strictly later: at the exact refresh instant this is still false.
            var shouldRefresh = curTime > GetNextRefreshTime();

            if (!shouldRefresh)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        public TimeSpan GetTimeRemaining()
        {
            var curTime = GGDate.UtcNow();
            // TimeSpan.MinValue is returned when the current time is not past the last refresh
            // time; otherwise the result is next refresh minus now, which goes negative once the
            // refresh is overdue but before OnEnterCamp rolls a new quest.
            var shouldRefresh = curTime > quest.lastRefreshTime;

            if (!shouldRefresh)
            {
                return TimeSpan.MinValue;
            }

            return GetNextRefreshTime() - curTime;
        }

        private DateTime GetNextRefreshTime()
        {
            // KALA_REFRESH_TIME is read as hours; the next refresh is that many hours after the
            // last one.
            var refreshTime = quest.lastRefreshTime.AddHours(MergeDragonsAppConfig.KALA_REFRESH_TIME);
            return refreshTime;
        }

        public bool ShouldShowNotLookedIndicator()
        {
            // playerHasLookedAtQuest is set by OnQuestPopupOpen and cleared by ChooseNewQuest, so
            // exactly one of this indicator and the progress indicator is shown.
            return !quest.playerHasLookedAtQuest;
        }

        public bool ShouldShowProgressIndicator()
        {
            return quest.playerHasLookedAtQuest;
        }

        public bool ShouldShowCollectItemsButton()
        {
            // HasQuest comes first so the other checks, which dereference activeQuestInfo, are
            // skipped once CompleteQuest has cleared it.
            return HasQuest() && !IsCompleted() && GetCountOfRequestedItemAvailableInCamp() > 0;
        }

        public bool ShouldShowCompleteQuestButton()
        {
            return HasQuest() && IsCompleted();
        }

        public void OnQuestPopupOpen()
        {
            quest.playerHasLookedAtQuest = true;
            GGAnalyticsHelper.SendDailyQuestEvent(quest.activeQuestInfo.questId, "click");
        }

        public void OnTap()
        {
            if (Singleton<InLevel_UIEventHandler>.Exists)
            {
                Singleton<InLevel_UIEventHandler>.Instance.DailyQuestModal.Show();
            }
        }

        public bool HasQuest()
        {
            return quest.activeQuestInfo != null;
        }

        public DailyQuestActiveInfo ChooseNewQuest()
        {
            if (HasQuest())
            {
                // A quest replaced while still active is reported as timed out; a quest finished
                // by CompleteQuest is already null here, so it is not.
                GGAnalyticsHelper.SendDailyQuestEvent(quest.activeQuestInfo.questId, "time_out");
                quest.previousQuestId = quest.activeQuestInfo.questId;
            }

            // Works on a copy so allData keeps every row.
            var pool = new List<DailyQuestData>(allData);

            // levelRange.Contains is given the count of levels won, so which quests qualify
            // depends on the player's progress.
            var questsPool = pool.Where(d => d.levelRange.Contains(LevelDataManager.GetNumLevelsWon())).ToList();

            // Avoids repeating the last quest, but only when another candidate remains; if the
            // previous quest is not in this pool, Remove changes nothing. Example: candidates A
            // and B with A previous leaves only B, while a lone candidate A stays.
            if (!string.IsNullOrEmpty(quest.previousQuestId) && questsPool.Count > 1)
            {
                questsPool.Remove(dataById[quest.previousQuestId]);
            }

            if (questsPool.Count == 0)
            {
                // With no row covering the player's level, the first sheet row is used regardless
                // of its range.
                questsPool.Add(allData[0]);
            }

            // The quest row and the intro text are picked independently; the text key is uniform
            // over QUEST_TEXT_KEYS.
            quest.activeQuestInfo = new DailyQuestActiveInfo(GetRandomQuest(questsPool), QUEST_TEXT_KEYS[Random.Range(0, QUEST_TEXT_KEYS.Length)]);
            // Restarts the refresh timer and marks the new quest as unseen.
            quest.lastRefreshTime = GGDate.UtcNow();
            quest.playerHasLookedAtQuest = false;

            return quest.activeQuestInfo;
        }

        /// <summary>
        /// Weighted pick by walking the pool and subtracting each weight from the roll. Example:
        /// weights 3, 5, 2 sum to 10; a roll of 6 is not below 3, becomes 3, which is below 5, so
        /// the second quest is returned.
        /// </summary>
        private DailyQuestData GetRandomQuest(List<DailyQuestData> pool)
        {
            var maxWeight = pool.Sum(q => q.weight);
            var rndValue = Random.Range(0, maxWeight);

            foreach (var quest in pool)
            {
                if (rndValue < quest.weight)
                {
                    return quest;
                }

                rndValue -= quest.weight;
            }

            return null;
        }

        public int GetRemainingItemCount()
        {
            // Zero once the quest is complete; this is the cap used when counting and collecting
            // camp items.
            return quest.activeQuestInfo.requestedItemCount - quest.activeQuestInfo.collectedItemCount;
        }

        public int GetRequestItemCount()
        {
            return quest.activeQuestInfo.requestedItemCount;
        }

        public int GetCollectedItemCount()
        {
            return quest.activeQuestInfo.collectedItemCount;
        }

        public bool IsCompleted()
        {
            // Uses >= so a count above the request still counts as complete.
            return quest.activeQuestInfo.collectedItemCount >= quest.activeQuestInfo.requestedItemCount;
        }

        public string GetQuestText()
        {
            // Prefixes the stored key with Script/; the key itself comes from QUEST_TEXT_KEYS.
            return "Script/" + quest.activeQuestInfo.questTextKey;
        }

        public string GetRequestedItemName()
        {
            return GetItemDefinition(quest.activeQuestInfo.requestedItemId).Name;
        }

        public MatchObjectDefinition GetRequestedItemDefinition()
        {
            return GetItemDefinition(quest.activeQuestInfo.requestedItemId);
        }

        public MatchObjectDefinition GetRewardItemDefinition()
        {
            return GetItemDefinition(quest.activeQuestInfo.rewardedItemId);
        }

        public int GetRequestedItemLevel()
        {
            return GetItemDefinition(quest.activeQuestInfo.requestedItemId).VisibleLevel;
        }

        public string GetRewardItemName()
        {
            return GetItemDefinition(quest.activeQuestInfo.rewardedItemId).Name;
        }

        public int GetRewardItemLevel()
        {
            return GetItemDefinition(quest.activeQuestInfo.rewardedItemId).VisibleLevel;
        }

        public int GetRewardItemCount()
        {
            return quest.activeQuestInfo.rewardItemCount;
        }

        public int GetBonusChance()
        {
            // bonusChance is a float percentage; for example 12.6 is returned as 13.
            return Mathf.RoundToInt(quest.activeQuestInfo.bonusChance);
        }

        public int GetNumOfHelp()
        {
            // The help count is the total number of quests completed.
            return quest.numOfQuestsCompleted;
        }

        public string GetTimeRemainingFormatted()
        {
            return GGEventDefinition.FormatTimeSpan(GetTimeRemaining());
        }

        public string GetRequestItemPrefab()
        {
            return GetItemDefinition(quest.activeQuestInfo.requestedItemId).PrefabName;
        }

        public string GetRewardItemPrefab()
        {
            return GetItemDefinition(quest.activeQuestInfo.rewardedItemId).PrefabName;
        }

        /// <summary>
        /// The ship counts as visible when at least one drawn object uses the Kala_Ship definition.
        /// </summary>
        public bool IsVisible()
        {
            var shipDef = GetItemDefinition("Kala_Ship");
            return DrawnObject.DrawnObjectLists.ContainsKey(shipDef) && DrawnObject.DrawnObjectLists[shipDef].Count > 0;
        }

        /// <summary>
        /// Indexes the first drawn ship directly, so it expects IsVisible to be true.
        /// </summary>
        public DrawnObject GetShip()
        {
            var shipDef = GetItemDefinition("Kala_Ship");
            var ship = DrawnObject.DrawnObjectLists[shipDef][0];

            return ship;
        }

        public int GetCountOfRequestedItemAvailableInCamp()
        {
            var objDef = GetItemDefinition(quest.activeQuestInfo.requestedItemId);

            if (!DrawnObject.DrawnObjectLists.ContainsKey(objDef))
            {
                return 0;
            }

            var objs = DrawnObject.DrawnObjectLists[objDef];
            // Only objects not flagged Dead are counted.
            var aliveObjs = objs.Where(d => !d.Dead).ToList();

            // Clamped to the items still needed. Example: 5 live items with 10 requested and 7
            // collected returns 3.
            return Mathf.Clamp(aliveObjs.Count, 0, GetRemainingItemCount());
        }

        public void CollectAvailableItemsFromCamp()
        {
            var collectedCount = Mathf.Min(GetCountOfRequestedItemAvailableInCamp(), GetRemainingItemCount());
            var kalaShip = GetShip();
            var objDef = GetItemDefinition(quest.activeQuestInfo.requestedItemId);
            // The live objects are captured now, before any delay, and CollectItems takes the
            // first collectedCount of them.
            var objs = DrawnObject.DrawnObjectLists[objDef].Where(d => !d.Dead).ToList();
            // If the quest modal is open it is hidden first and the flight starts after 0.5
            // seconds, so the items are seen flying to the ship; the ship reference is checked
            // again when the delay fires.
            if (Singleton<InLevel_UIEventHandler>.Exists && Singleton<InLevel_UIEventHandler>.Instance.DailyQuestModal.gameObject.activeSelf)
            {
                Singleton<InLevel_UIEventHandler>.Instance.DailyQuestModal.Hide();
                LeanTween.delayedCall(0.5f, () => 
                {
                    if (kalaShip != null)
                    {
                        CollectItems(collectedCount, kalaShip, objs);
                    }
                });
            }
            else
            {
                CollectItems(collectedCount, kalaShip, objs);
            }
        }

        /// <summary>
        /// Each item is counted only when its 1-second tween reaches the ship, so
        /// collectedItemCount and IsCompleted change over about a second after this returns, not at
        /// once.
        /// </summary>
        private void CollectItems(int count, DrawnObject ship, List<DrawnObject> objs)
        {
            for (var i = 0; i < count; i++)
            {
                var obj = objs[i];
                // Skips entries whose object or root is gone, leaving that item uncounted.
                if (obj == null || obj.Root == null)
                {
                    continue;
                }

                var flyingFx = Globals.CreateFromPrefab("ItemTrailFX");
                // The trail effect is parented to the item at its origin so it follows the flight.
                flyingFx.transform.SetParent(obj.Root.transform);
                flyingFx.transform.localPosition = Vector3.zero;

                LeanTween.move(obj.Root, ship.DrawnCenter, 1f).setEase(LeanTweenType.easeInOutCubic).setOnComplete(() =>
                {
                    obj.DestroyDrawnObject();
                    quest.activeQuestInfo.collectedItemCount++;

                    Globals.CreateFromPrefabAt("ItemHitFX", ship.DrawnCenter);

                    // Play SFX One-Shot
                    Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Kala_ItemHitsShip);

                    // The completion sound plays in the callback that brings the count up to the
                    // request, and again in any later callback while the count stays at or above
                    // it.
                    if (IsCompleted())
                    {
                        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Kala_QuestConditionComplete);
                    }
                });
            }
        }

        public void CompleteQuest()
        {
            // Make sure the modal is closed before dropping loot
            if (Singleton<InLevel_UIEventHandler>.Exists && Singleton<InLevel_UIEventHandler>.Instance.DailyQuestModal.gameObject.activeSelf)
            {
                Singleton<InLevel_UIEventHandler>.Instance.DailyQuestModal.Hide();
            }

            // Awards the reward per quest completed
            var rucksack = DrawnObject.CreateAtPointAndSwoopToFreeCell("QuestGiver_Rucksack", GetShip().DrawnCenter);
            // The rucksack's default loot is cleared so it holds exactly rewardItemCount copies of
            // the reward item, looked up by its prefab name.
            rucksack.CustomLootBundle.Clear();
            for (int i = 0; i < quest.activeQuestInfo.rewardItemCount; i++)
            {
                rucksack.CustomLootBundle.AddLoot(DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[GetRewardItemPrefab()]));
            }

            // Throw dice for bonus chance
            var didWinBonus = ThrowDiceForBonus();
            // The bonus rucksack is created only on a winning roll and holds bonusItemCount copies
            // of bonusItemId.
            if (didWinBonus)
            {
                var rucksackBonus = DrawnObject.CreateAtPointAndSwoopToFreeCell("QuestGiver_Rucksack_Bonus", GetShip().DrawnCenter);
                rucksackBonus.CustomLootBundle.Clear();
                for (int i = 0; i < quest.activeQuestInfo.bonusItemCount; i++)
                {
                    rucksackBonus.CustomLootBundle.AddLoot(DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[quest.activeQuestInfo.bonusItemId]));
                }
            }

            if (GGEggBankManager.IsFeatureActive())
            {
                // The Kala drop event decides how many unopened eggs to spawn; each swoops from
                // the ship to a free cell.
                var eggNames = GGEggBankItemDropManager.TrySpawnEggBankItems(GGEggBankItemDropEvent.Kala);
                foreach (var eggName in eggNames)
                {
                    DrawnObject.CreateAtPointAndSwoopToFreeCell(eggName, GetShip().DrawnCenter);
                }
            }

            GGAnalyticsHelper.SendDailyQuestEvent(quest.activeQuestInfo.questId, "collect");
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_Kala_TapCollectReward);

            // The completed count feeds GetNumOfHelp, and the finished quest becomes
            // previousQuestId so the next ChooseNewQuest avoids it.
            quest.numOfQuestsCompleted++;
            quest.previousQuestId = quest.activeQuestInfo.questId;

            // Clearing the quest makes HasQuest false, so neither quest button shows, and the next
            // ChooseNewQuest skips the time_out event.
            quest.activeQuestInfo = null;
        }

        /// <summary>
        /// Random.Range with int bounds returns 0 to 99, so a bonusChance of 25 wins on 25 of 100
        /// values, 0 never wins and 100 or more always wins.
        /// </summary>
        public bool ThrowDiceForBonus()
        {
            // Weights in percents i.e. 0..100
            return Random.Range(0, 100) < quest.activeQuestInfo.bonusChance;
        }

        /// <summary>
        /// TryGetValue leaves objDef null for an unknown id, so callers get null rather than an
        /// exception here.
        /// </summary>
        private MatchObjectDefinition GetItemDefinition(string objId)
        {
            MatchObjectDefinition objDef;
            MatchObjectDefinition.Definitions.TryGetValue(objId, out objDef);

            return objDef;
        }

        /// <summary>
        /// Picked uniformly by ChooseNewQuest; each key is shown through GetQuestText with the
        /// Script/ prefix.
        /// </summary>
        private static readonly string[] QUEST_TEXT_KEYS = new string[]
        {
            "Daily_Quest_Giver_Intro_01",
            "Daily_Quest_Giver_Intro_02",
            "Daily_Quest_Giver_Intro_03",
            "Daily_Quest_Giver_Intro_04",
            "Daily_Quest_Giver_Intro_05",
            "Daily_Quest_Giver_Intro_06",
            "Daily_Quest_Giver_Intro_07",
            "Daily_Quest_Giver_Intro_08",
            "Daily_Quest_Giver_Intro_09",
            "Daily_Quest_Giver_Intro_10",
        };

        /// <summary>
        /// Only the DailyQuest state is saved; the sheet rows are rebuilt from the sheet by the
        /// constructors.
        /// </summary>
        public SaveData_DailyQuest GetSaveDataObject()
        {
            return quest.GetSaveDataObject();
        }
    }
}
