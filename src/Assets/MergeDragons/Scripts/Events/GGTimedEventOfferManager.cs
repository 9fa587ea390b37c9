/*
 * Keeps the current event's timed offer in static fields and turns a purchase of it into in-game
 * rewards. LoadTimedOffer copies the offer items and key from an event definition.
 * OnPurchaseEventOffer later reads those items, records the purchase and expands currency rewards
 * into concrete prefab names. It then sends each item into a loot orb dropped on the board now
 * loaded, or into the saved bring-home rewards of the home level. Whether the offer was shown is
 * cached in memory and stored per event name through the persistency service, which is fetched
 * from LorraVex on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGTimedEventOfferManager
    {
        /// <summary>
        /// Persistency service, fetched on first use by either accessor of CurrentOfferShown.
        /// </summary>
        static global::BrataRen.Framework.Services.Database.IPersistencyService _db;
        /// <summary>
        /// Stays null until the first read or write; after that, reads return the cached value
        /// without touching storage.
        /// </summary>
        private static bool? _offerShown;
        /// <summary>
        /// Items of the offer loaded last; null until LoadTimedOffer runs, which makes
        /// OnPurchaseEventOffer stop with a recorded exception.
        /// </summary>
        private static GGEventRewardItem[] _offerData;
        private static string _offerKey;

        /// <summary>
        /// Storage key template: the current event's name fills the placeholder, so each event
        /// keeps its own flag.
        /// </summary>
        private const string OFFER_SHOWN_FOR = "EVENT_OFFER_SHOWN_FOR_{0}";

        public static bool CurrentOfferShown
        {
            get
            {
                if (_offerShown != null)
                {
                    return (bool) _offerShown;
                }
                if(_db == null)
                {
                    _db = LorraVex.GetDB();
                }
                // A cache miss needs a current event, because its name builds the key.
                var eventName = GGEventManager.GetCurrentEvent().GetEventName();
                var key = String.Format(OFFER_SHOWN_FOR, eventName);
                // The stored flag is read once and cached for every later read.
                _offerShown = _db.GetBool(key);
                return (bool)_offerShown;
            }
            set
            {
                // Storage is skipped when the cached value already matches.
                if(_offerShown == value)
                {
                    return;
                }
                if (_db == null)
                {
                    _db = LorraVex.GetDB();
                }
                _offerShown = value;
                var eventName = GGEventManager.GetCurrentEvent().GetEventName();
                var key = String.Format(OFFER_SHOWN_FOR, eventName);
                _db.SetBool(key, true);
            }
        }

        public static void LoadTimedOffer(GGEventDefinition eventDefinition)
        {
            if (eventDefinition == null)
            {
                Globals.RecordException("TimedEventOffer", "Tried to load timed offer with null event definition!", null);
                return;
            }

            // A second load replaces the offer in memory; the previous one is only logged as a
            // warning.
            if (GetCurrentOffer() != null)
            {
                Debug.LogWarning($"[TimedEventOffer] Loaded another timed offer after we already had one in memory: {JsonConvert.SerializeObject(GetCurrentOffer())}");
            }

            _offerData = eventDefinition.GetEventOfferItems();
            _offerKey = eventDefinition.GetEventOfferKey();

            Globals.RecordLog($"[TimedEventOffer] Loaded new timed event offer for event: {eventDefinition.GetEventName()}");

        }

        public static GGEventRewardItem[] GetCurrentOffer()
        {
            return _offerData;
        }

        public static string GetUniqueEventIdForTimedOffer(GGEventDefinition eventDefinition)
        {
            // The event ID becomes part of the purchase record key; for example, ID 42 gives
            // "event_timed_offer_42".
            return "event_timed_offer_" + eventDefinition.GetID();
        }

        public static void OnPurchaseEventOffer(GGEventDefinition eventDefinition)
        {
            var uniqueEventId = GetUniqueEventIdForTimedOffer(eventDefinition);
            Globals.RecordLog($"[TimedEventOffer] Purchase event offer: event={eventDefinition.GetEventName()}, offerId={uniqueEventId}");

            var offer = GetCurrentOffer();

            if (offer == null)
            {
                Globals.RecordException("NullPurchaseEventOffer", "[TimedEventOffer] Called OnPurchaseEventOffer with a null event offer!", null);
                return;
            }


            // The purchase is recorded before any reward is built or delivered.
            ShopSaveManager.EventTimedOfferPurchased(uniqueEventId);

            // Rewards are rebuilt into concrete items: currency amounts are split into prefab
            // names, and other items are copied as they are.
            var newOffer = new List<GGEventRewardItem>();

            foreach (var reward in offer)
            {
                if (reward.IsEventCurrency())
                {
                    //if we are currently on the event level, then we should make it playful and fun for the player
                    //to generate these event currency orbs themselves
                    if (Game.Instance.CurrentLevel?.ID == eventDefinition.GetLevelId())
                    {
                        // The amount is split over the event's int-keyed currency prefab map. Each
                        // resulting name becomes its own item and keeps the original camp and
                        // event-level flags.
                        var sourcesOfEventCurrency = Currencies.GetCurrencyRewards(eventDefinition.GetCurrencyToPrefabNameDict(), reward.Amount);

                        foreach (var eventSoftCurrencySource in sourcesOfEventCurrency)
                        {
                            newOffer.Add(new GGEventRewardItem { PrefabName = eventSoftCurrencySource, isInCamp = reward.isInCamp, isInEventLevel = reward.isInEventLevel });
                        }
                    }
                    else //like this ultimately when we are buying the offer somewhere besides the event level
                    {                        
                        // Outside the event level, the currency is granted through the event
                        // manager. Each returned source name is placed in camp only, whatever the
                        // offer's own flags say.
                        var eventCurrencySourceNames = GGEventManager.RecieveEventCurrency(reward.Amount, new Vector2());
                        foreach (var eventCurrencySource in eventCurrencySourceNames)
                        {
                            newOffer.Add(new GGEventRewardItem { PrefabName = eventCurrencySource, isInCamp = true});
                        }
                    }
                }
                else if (reward.IsSoftCurrency())
                {
                    // Builds a strength-to-prefab map from the "Magic Currency" discovery chain.
                    // Null entries and strengths of zero or less are skipped. When two prefabs
                    // share a strength, the first one seen is kept.
                    var magicCurrencies = DiscoveryChain.DiscoveryChains["Magic Currency"].Chain;
                    var currencyPrefabNames = new Dictionary<int, string>();
                    foreach (var mageCurrency in magicCurrencies)
                    {
                        if (mageCurrency == null)
                        {
                            continue;
                        }
                        var mageCurrencyStrength = (int) mageCurrency.GetStrength();
                        if (!currencyPrefabNames.ContainsKey(mageCurrencyStrength) && mageCurrencyStrength > 0)
                        {
                            currencyPrefabNames[mageCurrencyStrength] = mageCurrency.PrefabName;
                        }
                    }

                    // The soft currency amount is split over that map, and each resulting prefab
                    // keeps the offer item's placement flags.
                    var magicCurrenciesToReward = Currencies.GetCurrencyRewards(currencyPrefabNames, reward.Amount);

                    foreach (var currency in magicCurrenciesToReward)
                    {
                        newOffer.Add(new GGEventRewardItem {PrefabName = currency, isInCamp = reward.isInCamp, isInEventLevel = reward.isInEventLevel});
                    }
                }
                else
                {
                    // Any other reward passes through unchanged.
                    newOffer.Add(reward);
                }
            }

            // Items for the level now loaded gather here so that they drop together in a single
            // orb.
            var orbRewards = new List<string>();
            // An item flagged for both the event level and the camp is processed twice, once for
            // each target.
            foreach (var reward in newOffer)
            {
                //if the level reward should be in the event level
                if (reward.isInEventLevel)
                {
                    ProcessReward(orbRewards, reward, eventDefinition.GetLevelId());
                }

                //if the level reward should be in the camp
                if (reward.isInCamp)
                {
                    ProcessReward(orbRewards, reward, "Level_Home");
                }
            }

            // No orb is created when nothing targets the level now loaded.
            if (orbRewards.Count > 0)
            {
                DropRewardsInsideOrb(orbRewards);
            }

            // The shop purchase sound plays even when no orb was dropped.
            Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_BuyFromShop);
        }

        /// <summary>
        /// Adds Amount copies of the prefab name to one place. They go to orbRewards when
        /// targetLevel is the level now loaded, or to the saved bring-home rewards when the target
        /// is "Level_Home" and that level isn't loaded. A target that is neither loaded nor home
        /// receives nothing. For example, an item with Amount 3 aimed at home while home is loaded
        /// adds three orb entries.
        /// </summary>
        private static void ProcessReward(ICollection<string> orbRewards, GGEventRewardItem reward, string targetLevel)
        {
            // Items without a MatchObjectDefinition are recorded as exceptions and dropped, so
            // DropRewardsInsideOrb only sees names it can look up.
            if (!MatchObjectDefinition.Definitions.ContainsKey(reward.PrefabName))
            {
                Globals.RecordException("Missing Object Definition for event offer item", $"Prefab name: {reward.PrefabName} doesnt have a MatchObjectDefinition", null);
                return;
            }

            // The current-level check comes first, so while the home level is loaded, camp items
            // go into the orb instead of the saved list.
            if (targetLevel == Game.Instance.CurrentLevel?.ID)
            {
                for (int i = 0; i < reward.Amount; i++)
                {
                    orbRewards.Add(reward.PrefabName);
                }
            }
            else if (targetLevel == "Level_Home")
            {
                for (int i = 0; i < reward.Amount; i++)
                {
                    SaveLoad.AddItemToSavedBringHomeRewards(reward.PrefabName);
                }
            }
        }

        /// <summary>
        /// Creates one loot orb that holds save data for each reward name, enlarges it to 1.5,
        /// labels it, and marks its loot as a level reward. It attaches a flair particle and swoops
        /// it to the meta cell nearest the screen centre. If there is no such cell, it swoops to
        /// any free meta cell.
        /// </summary>
        private static void DropRewardsInsideOrb(IEnumerable<string> rewards)
        {
            DrawnObject lootOrb = LootOrb.Create(rewards.Select(r => DrawnObject.Create_SaveData(MatchObjectDefinition.Definitions[r])).ToList());
            lootOrb.ScaleRestingScale(1.5f);
            lootOrb.RestoreLocalScale();
            lootOrb.SetLabel("Script/Level_OrbRewardsLable");
            lootOrb.CustomLootBundle.IsLevelReward = true;

            GameObject orbFlairParticle = Globals.CreateFromPrefab("ParticleRoot_LevelLootOrb");
            orbFlairParticle.transform.parent = lootOrb.transform;
            // The particle sits just above the orb's origin, using the orb's local coordinates
            // after parenting.
            orbFlairParticle.transform.localPosition = new Vector3(0f, 0.3f, 0.2f);
            MetaCell cellToFallTo = Singleton<Board>.Instance.GetClosestMetaCellToScreenCenter();
            if (cellToFallTo != null)
            {
                Globals.SwoopDropToMetaCell(lootOrb, cellToFallTo, lootOrb.Position2D);
            }
            else
            {
                Globals.SwoopDropToFreeMetaCell(lootOrb);
            }
        }

        public static string GetCurrentOfferKey()
        {
            return _offerKey;
        }
    }
}
