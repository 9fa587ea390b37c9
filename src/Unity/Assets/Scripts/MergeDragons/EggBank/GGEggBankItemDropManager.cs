/*
 * Loads egg-bank tables from three sheets into static collections and rolls against them: how many
 * unopened eggs a drop event yields, which content row an egg slot gets, and which mystery loot
 * and amount an egg gives. Init must run before the other methods, since they index the
 * collections directly. Rows with an unknown event are skipped with a warning, while unknown slot
 * or selector text maps to None.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public static class GGEggBankItemDropManager
    {
        const string DropRatesDataFileName = "_Data_EggBankDropRates";
        const string EggContentDataFileName = "_Data_EggBankEggContent";
        const string MysteryEggContentDataFileName = "_Data_EggBankMysteryItems";

        /// <summary>
        /// Rows per event; GetSpawnedEggCount indexes this directly, so an event with no rows
        /// throws KeyNotFoundException there.
        /// </summary>
        private static readonly Dictionary<GGEggBankItemDropEvent, List<GGEggBankItemDropChanceData>> DropChances = new Dictionary<GGEggBankItemDropEvent, List<GGEggBankItemDropChanceData>>();

        public static readonly List<GGEggBankMysteryEggLootData> MysteryEggLoots = new List<GGEggBankMysteryEggLootData>();
        private static readonly Dictionary<EggContentSlot, List<GGEggBankEggContentData>> EggContent = new Dictionary<EggContentSlot, List<GGEggBankEggContentData>>();

        public static void Init()
        {
            ParseDropRates();
            ParseEggContent();
            ParseMyteryEggContent();
        }

        private static void ParseMyteryEggContent()
        {
            // Cells are cast directly, so each column must already hold the matching string or int
            // value.
            var eggContentDataSheet = new ExcelTextDatabase(MysteryEggContentDataFileName);
            foreach (var row in eggContentDataSheet.Rows)
            {
                var data = new GGEggBankMysteryEggLootData
                {
                    saveId = (string)row["Save ID"],
                    prefabId = (string)row["Prefab ID"],
                    weight = (int)row["Weight"],
                    rangeDrop = new RangeI((int)row["Min Drops"], (int)row["Max Drops"]),
                };

                MysteryEggLoots.Add(data);
            }
        }

        private static void ParseDropRates()
        {
            var dropChancesSheet = new ExcelTextDatabase(DropRatesDataFileName);
            foreach (var row in dropChancesSheet.Rows)
            {
                GGEggBankItemDropEvent dropEvent;
                // Only two event names are recognized, and the match is exact and case-sensitive.
                switch ((string)row["Event"])
                {
                    case "Daily Chest": dropEvent = GGEggBankItemDropEvent.DailyChest; break;
                    case "Kala": dropEvent = GGEggBankItemDropEvent.Kala; break;
                    default: dropEvent = GGEggBankItemDropEvent.None; break;
                }

                if (dropEvent == GGEggBankItemDropEvent.None)
                {
                    Debug.LogWarning($"Parsing egg bank drop chances: event {(string)row["Event"]} not recognized!");
                    continue;
                }

                var data = new GGEggBankItemDropChanceData
                {
                    Chance = (float)row["Chance"],
                    Count = (int)row["Count"],
                };
                if (DropChances.ContainsKey(dropEvent))
                {
                    DropChances[dropEvent].Add(data);
                }
                else
                {
                    DropChances[dropEvent] = new List<GGEggBankItemDropChanceData> { data };
                }
            }
        }

        private static void ParseEggContent()
        {
            var eggContentSheet = new ExcelTextDatabase(EggContentDataFileName);
            foreach (var row in eggContentSheet.Rows)
            {
                EggContentSlot slot;
                switch ((string)row["Slot"])
                {
                    case "Unopened": slot = EggContentSlot.Unopened; break;
                    case "Decision:1": slot = EggContentSlot.Decision1; break;
                    case "Decision:2": slot = EggContentSlot.Decision2; break;
                    case "Decision:3": slot = EggContentSlot.Decision3; break;
                    // Unrecognized slot text is not skipped: such rows collect under
                    // EggContentSlot.None.
                    default: slot = EggContentSlot.None; break;
                }
                var type = (string)row["Type"];
                SpecialSelector selector;
                switch ((string)row["Misc"])
                {
                    case "Dupe": selector = SpecialSelector.Dupe; break;
                    // The sheet's Unweighted maps to Purchased and Weighted to PurchasedWeighted;
                    // any other text means no special selector.
                    case "Unweighted": selector = SpecialSelector.Purchased; break;
                    case "Weighted": selector = SpecialSelector.PurchasedWeighted; break;
                    default: selector = SpecialSelector.None; break;
                }
                var chance = (float)row["Chance"];

                var data = new GGEggBankEggContentData
                {
                    Type = type,
                    Selector = selector,
                    Chance = chance
                };
                if (EggContent.ContainsKey(slot))
                {
                    EggContent[slot].Add(data);
                }
                else
                {
                    EggContent[slot] = new List<GGEggBankEggContentData> { data };
                }
            }
        }

        public static List<string> TrySpawnEggBankItems(GGEggBankItemDropEvent dropEvent)
        {
            var spawnedEggCount = GetSpawnedEggCount(dropEvent);
            // Returns one unopened egg name per spawned egg, or an empty list when the roll is 0.
            return Enumerable.Repeat("JeweledEggNormal", spawnedEggCount).ToList();
        }

        public static GGEggBankMysteryEggLoot GetRandomMysteryEggLoot()
        {
            // Weights come from the Weight column; the loot's amount is then drawn by
            // rangeDrop.Random() from the Min Drops and Max Drops columns.
            var weights = MysteryEggLoots.ToDictionary(l => l, l => (float)l.weight);
            var randomLoot = Globals.RandomElementWeighted(weights);

            return new GGEggBankMysteryEggLoot
            {
                prefabId = randomLoot.prefabId,
                count = randomLoot.rangeDrop.Random(),
            };
        }

        static int GetSpawnedEggCount(GGEggBankItemDropEvent dropEvent)
        {
            // Keys are egg counts and values their chances; leftover probability up to 1 goes to a
            // count of 0. Example: rows 1 at 0.3 and 2 at 0.1 give {1: 0.3, 2: 0.1, 0: 0.6}.
            var weights = new Dictionary<int, float>();

            var availableChances = DropChances[dropEvent];
            var totalChance = 1.0f;
            foreach (var availableChance in availableChances)
            {
                totalChance -= availableChance.Chance;
                // Two rows with the same Count, or a Count of 0 when leftover remains, make
                // Dictionary.Add throw ArgumentException.
                weights.Add(availableChance.Count, availableChance.Chance);
            }

            // Over 100% only logs a warning and the roll still uses the listed chances; exactly
            // 100% adds no 0 entry.
            if (totalChance < 0)
            {
                Debug.LogWarning($"Check drop egg chances for event {System.Enum.GetName(typeof(GGEggBankItemDropEvent), dropEvent)}. It appears to be more then 100% in total");
            }
            else if (totalChance > 0)
            {
                weights.Add(0, totalChance);
            }

            return Globals.RandomElementWeighted(weights);
        }

        public static GGEggBankEggContentData GetEggContent(EggContentSlot slot)
        {
            var weights = new Dictionary<GGEggBankEggContentData, float>();

            // Every row for the slot is a candidate, weighted by its Chance column; a slot with no
            // rows throws KeyNotFoundException.
            var contents = EggContent[slot];
            foreach (var content in contents)
            {
                weights.Add(content, content.Chance);
            }

            return Globals.RandomElementWeighted(weights);
        }
    }
}
