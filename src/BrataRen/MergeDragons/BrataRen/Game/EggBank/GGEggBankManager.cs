/*
 * Holds up to six egg definitions in a static list shared by every caller, and tells listeners
 * about changes through the Updated event. AddEgg appends unnamed entries, and Open later names an
 * entry. OpenBank takes out every collected name at once and reports whether the bank was full.
 * LoadEggsFromSaveData rebuilds the list from saved names. GetCost and IsFeatureActive read their
 * settings from the egg bank data in MergeDragonsAppConfig.
 */
using System.Linq;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    using System;
    using System.Collections.Generic;

    public class GGEggBankManager
    {
        /// <summary>
        /// Capacity used by AddEgg, IsFull, GetRemainingEggCountForMysteryEgg and the truncation in
        /// LoadEggsFromSaveData.
        /// </summary>
        public const int MaxEggs = 6;

        public static readonly List<GGEggBankItemDefinition> CollectedEggs = new List<GGEggBankItemDefinition>();

        /// <summary>
        /// Starts with an empty delegate, so invoking Updated with no subscribers does not throw a
        /// NullReferenceException.
        /// </summary>
        public static event Action Updated = delegate { };

        private static GGEggBankVariant GetAbTestVariant()
        {
            return MergeDragonsAppConfig.EGG_BANK_DATA;
        }

        public static bool IsFeatureActive()
        {
            GGEggBankVariant abTestVariant = GetAbTestVariant();
            return abTestVariant.isEnabled;
        }

        /// <summary>
        /// Returns false and leaves the list unchanged at capacity. When updateInstantly is false
        /// no event is raised, so the caller must call ConfirmUpdate itself, for example after
        /// adding several eggs.
        /// </summary>
        public static bool AddEgg(bool updateInstantly)
        {
            if (CollectedEggs.Count >= MaxEggs)
            {
                return false;
            }

            var eggDefinition = new GGEggBankItemDefinition();
            CollectedEggs.Add(eggDefinition);

            if (updateInstantly)
            {
                ConfirmUpdate();
            }

            return true;
        }

        /// <summary>
        /// With flat pricing the cost is the configured value. Otherwise the value is multiplied by
        /// the egg count, so a value of 10 with 4 eggs costs 40, and an empty bank costs 0.
        /// </summary>
        public static int GetCost()
        {
            GGEggBankVariant.Pricing pricing = GetAbTestVariant().pricing;

            if (pricing.isFlat)
            {
                return pricing.value;
            }

            return GetCollectedEggsCount() * pricing.value;
        }

        public static GGRoyalEggBankContents OpenBank()
        {
            string[] prefabs = CollectedEggs.Select(e => e.Name).ToArray();
            // Read before the Clear below, because after clearing the count is 0 and IsFull would
            // report false.
            bool rewardMysteryEgg = IsFull();
            CollectedEggs.Clear();
            ConfirmUpdate();

            return new GGRoyalEggBankContents
            {
                prefabs = prefabs,
                rewardMysteryEgg = rewardMysteryEgg
            };
        }

        public static bool HasUnopenedEggs()
        {
            return CollectedEggs.Any(o => GGEggBankItemDefinition.IsUnopened(o.Name));
        }

        public static bool HasDecisionEggs()
        {
            return CollectedEggs.Any(o => GGEggBankItemDefinition.IsDecision(o.Name));
        }

        public static int GetCollectedEggsCount()
        {
            return CollectedEggs.Count;
        }

        public static bool IsFull()
        {
            return GetCollectedEggsCount() == MaxEggs;
        }

        /// <summary>
        /// Changes the given definition in place and notifies listeners directly; it does not check
        /// that the definition is in CollectedEggs.
        /// </summary>
        public static void Open(GGEggBankItemDefinition data, string name)
        {
            data.Name = name;
            Updated();
        }

        public static bool CanGetMysteryEgg()
        {
            return IsFull();
        }

        /// <summary>
        /// For example, 2 collected eggs leave 4 to go; at capacity this is 0.
        /// </summary>
        public static int GetRemainingEggCountForMysteryEgg()
        {
            return MaxEggs - GetCollectedEggsCount();
        }

        public static void ConfirmUpdate()
        {
            Updated();
        }

        public static string GetRandomEggName()
        {
            var egg = Globals.RandomElement(CollectedEggs);
            return egg.Name;
        }

        public static GGEggBankItemDefinition GetEggAt(int index)
        {
            // An index at or past the end returns null instead of throwing.
            return index >= CollectedEggs.Count ? null : CollectedEggs[index];
        }

        public static void LoadEggsFromSaveData(List<string> listEggs)
        {
            // Cleared first, so loading replaces the current contents; no Updated event is raised
            // here.
            CollectedEggs.Clear();

            if (listEggs.Count > MaxEggs)
            {
                UnityEngine.Debug.LogError(
                    $"[EggBank] Tried to load more than MaxEggs from save data, count={listEggs.Count}");
            }

            // Only the first six saved names are checked. A name missing from
            // MatchObjectDefinition.Definitions is dropped without a later name taking its slot:
            // from 8 names with the third unknown, indices 0 to 5 are checked and 5 eggs load.
            var max = UnityEngine.Mathf.Min(listEggs.Count, MaxEggs);
            for (var i = 0; i < max; i++)
            {
                if (global::MatchObjectDefinition.Definitions.ContainsKey(listEggs[i]))
                {
                    CollectedEggs.Add(new GGEggBankItemDefinition
                    {
                        Name = listEggs[i]
                    });
                }
            }
        }
    }
}
