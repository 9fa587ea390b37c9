/*
 * Holds the static state of a decision egg: one rolled egg name per content slot, the slot the
 * player has picked, and the egg being opened. GetEgg rolls and caches a name per slot, rejecting
 * repeats across slots and egg-bank eggs. Submit opens ProcessedEgg with the selected slot's
 * cached name, then clears the selection and cache so the next decision rolls fresh.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.MergeDragons.BrataRen.Game.EggBank
{
    public class GGDecisionEggManager
    {
        /// <summary>
        /// Initialized with an empty handler so Select can invoke it with no subscribers.
        /// </summary>
        public static event Action Updated = () => { };

        public static GGEggBankItemDefinition ProcessedEgg;
        public static EggContentSlot SelectedSlot = EggContentSlot.None;

        /// <summary>
        /// Cached per slot so the names shown stay the same until Submit clears them.
        /// </summary>
        private static Dictionary<EggContentSlot, string> _eggContentCache = new Dictionary<EggContentSlot, string>();

        public static void Select(EggContentSlot value)
        {
            if (SelectedSlot != value)
            {
                SelectedSlot = value;
                Updated();
            }
        }

        public static string GetEgg(EggContentSlot slot)
        {
            if (!_eggContentCache.ContainsKey(slot))
            {
                string eggName = null;
                // Rolls up to ten times until Acceptable passes; the initial null always fails,
                // and after ten rolls the last result is cached even if it failed.
                for (var i = 0; !Acceptable(eggName) && i < 10; eggName = GetEggNameForSlot(slot), i++) { }
                _eggContentCache[slot] = eggName;
            }

            return _eggContentCache[slot];
        }

        public static string GetEggNameForSlot(EggContentSlot slot)
        {
            GGEggBankEggContentData content = GGEggBankItemDropManager.GetEggContent(slot);

            // A Dupe row gives a random already-collected egg, but only once at least one egg is
            // collected; otherwise it falls through to the Type column.
            if (content.Selector == SpecialSelector.Dupe && GGEggBankManager.GetCollectedEggsCount() > 0)
            {
                return GGEggBankManager.GetRandomEggName();
            }

            // Type is either a single definition key or a comma-separated category list.
            if (MatchObjectDefinition.Definitions.ContainsKey(content.Type))
            {
                return MatchObjectDefinition.Definitions[content.Type].PrefabName;
            }

            var definitionsForCategories = MatchObjectDefinition.GetDefinitionsForCategories(content.Type.Split(','));

            if (definitionsForCategories.Count == 0)
            {
                return null;
            }

            // Purchase selectors restrict the pick to items bought before: Weighted uses purchase
            // counts, Unweighted gives each bought item 1. Example: A bought 3 times, B once and C
            // never gives 3:1 or 1:1 with C left out; with nothing bought, the uniform pick below
            // is used.
            if (content.Selector == SpecialSelector.Purchased || content.Selector == SpecialSelector.PurchasedWeighted)
            {
                var weights = new Dictionary<MatchObjectDefinition, float>();

                foreach (var definition in definitionsForCategories)
                {
                    var count = PurchaseHistoryManager.GetPurchaseCount(definition.Name);

                    if (count > 0)
                    {
                        weights.Add(definition, content.Selector == SpecialSelector.PurchasedWeighted ? count : 1);
                    }
                }

                if (weights.Count > 0)
                {
                    return Globals.RandomElementWeighted(weights).PrefabName;
                }
            }

            return Globals.RandomElement(definitionsForCategories).PrefabName;
        }

        private static bool Acceptable(string eggName)
        {
            return eggName != null &&                                   // egg is rolled
            !_eggContentCache.Values.Contains(eggName) &&               // other slots have different eggs
            !GGEggBankItemDefinition.IsUnopened(eggName) &&             // it's not an unopened egg
            !GGEggBankItemDefinition.IsDecision(eggName);               // it's not an decision egg (avoid rolling it infinitely)
        }

        public static bool Submit()
        {
            if (SelectedSlot == EggContentSlot.None)
            {
                return false;
            }

            GGEggBankManager.Open(ProcessedEgg, GetEgg(SelectedSlot));
            SelectedSlot = EggContentSlot.None;
            _eggContentCache.Clear();


            return true;
        }
    }
}
