using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Alarm bonuses: the store's alarm packs are the offers; one at a time appears on the home land as an alarm object,
    /// and each one bought shortens dragons' sleep for good.
    /// </summary>
    public static class GGAlarmClockManager
    {
        public const string k_alarmObjectPrefab = "Alarm_Bonus_0";
        private const float k_offerSeconds = 180f;
        private const float k_sleepReductionPerAlarm = 10f;
        private const string k_purchasedKey = "purchased_alarm_ids";

        private static List<string> PurchasedIds
        {
            get { return new List<string>(LorraVex.GetDB().GetString(k_purchasedKey, string.Empty).Split(new[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries)); }
        }

        // The alarm offers: one for each alarm pack of the store catalog.
        public static GGAlarmClock GetAlarmClock(string id)
        {
            if (!PremiumCurrencyPackDefinition.DefinitionMap.ContainsKey(id) || !PremiumCurrencyPackDefinition.DefinitionMap[id].IsAlarmBonus)
                return null;
            return new GGAlarmClock { id = id, iapId = id, timeout = k_offerSeconds, discount = 0, sleepReduction = k_sleepReductionPerAlarm };
        }

        // Percent taken off dragons' sleep by the alarms bought.
        public static float GetSleepReduction()
        {
            return PurchasedIds.Count * k_sleepReductionPerAlarm;
        }

        public static void OnEnterHome()
        {
            TryOfferNextAlarm();
        }

        public static void OnStarCountUpdated()
        {
            TryOfferNextAlarm();
        }

        public static void OnAlarmPurchased(string id)
        {
            GGAlarmClock alarmClock = GetAlarmClock(id);
            List<string> purchased = PurchasedIds;
            if (alarmClock == null || purchased.Contains(id))
                return;

            purchased.Add(id);
            LorraVex.GetDB().SetString(k_purchasedKey, string.Join(",", purchased.ToArray()), true);
            Modal_TimedBonus.Event_PurchaseSuccess(alarmClock);
        }

        // Puts the first alarm not yet bought on the home land, unless an alarm object is there already.
        private static void TryOfferNextAlarm()
        {
            if (!MergeDragonsAppConfig.ALARM_BONUSES_ENABLED || !Game.InAHomeArea || !MatchObjectDefinition.Definitions.ContainsKey(k_alarmObjectPrefab))
                return;

            MatchObjectDefinition alarmDef = MatchObjectDefinition.Definitions[k_alarmObjectPrefab];
            if (DrawnObject.DrawnObjectLists.ContainsKey(alarmDef) && DrawnObject.DrawnObjectLists[alarmDef].Count > 0)
                return;

            List<string> purchased = PurchasedIds;
            foreach (PremiumCurrencyPackDefinition def in PremiumCurrencyPackDefinition.Definitions)
            {
                if (!def.IsAlarmBonus || purchased.Contains(def.UnityID))
                    continue;

                DrawnObject alarmObject = DrawnObject.CreateInFreeCell(k_alarmObjectPrefab, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), false);
                Component_AlarmBonus alarmBonus = alarmObject != null ? alarmObject.GetComponent<Component_AlarmBonus>() : null;
                if (alarmBonus != null)
                    alarmBonus.Init(GetAlarmClock(def.UnityID));
                return;
            }
        }
    }
}
