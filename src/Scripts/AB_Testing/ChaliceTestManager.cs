/*
 * Supplies chalice settings (cap, starting count, refresh duration, per-level cost) from A/B test
 * data, falling back to caller or global defaults. SetChaliceData parses a JObject payload, stores
 * it as JSON in the local DB and clears the in-memory cache. GetChaliceData lazily reloads and
 * caches it on the next read. Every getter checks HasChaliceData and then calls GetChaliceData
 * again, and that second call is served from the cache.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class ChaliceTestData
    {
        /// <summary>
        /// Nullable so a field absent from the test payload stays null and its getter uses the
        /// default instead.
        /// </summary>
        public int? chaliceCap;
        public int? startingChaliceCount;
        public int? chaliceRefreshDurationSeconds;
        public Dictionary<string, int> chaliceCostByLevelId;
    }

    public class ChaliceTestManager
    {
        /// <summary>
        /// Null means not loaded yet or just invalidated; the next GetChaliceData call rereads from
        /// the DB.
        /// </summary>
        private static ChaliceTestData chaliceDataCached;

        public static ChaliceTestData GetChaliceData()
        {
            // Keep it simple, if we have cached info, return that
            if (chaliceDataCached != null)
            {
                return chaliceDataCached;
            }

            // If we don't have cached info, try to load it from persistant memory
            string chaliceDataString = LorraVex.GetDB().GetString("sttg/chalicedata", null);
            if (string.IsNullOrEmpty(chaliceDataString))
            {
                return null;
            }

            // If the string is populated, cache it and return
            chaliceDataCached = Deserialize(chaliceDataString);
            return chaliceDataCached;
        }

        public static void SetChaliceData(object abDatumValue)
        {
            // Any value that is not a JObject, including null, is rejected here and nothing is
            // stored.
            ChaliceTestData chaliceData = ParseData(abDatumValue);

            if (chaliceData == null)
            {
                Debug.Log("[CHALICE] Invalid chalice data received from ab test");
                return;
            }

            // Save data to persistant memory
            LorraVex.GetDB().SetString("sttg/chalicedata", Serialize(chaliceData), true);

            // Clear out cached data to force the test manager to get the new data
            chaliceDataCached = null;
        }

        public static int GetChaliceCap()
        {
            // The pattern match fails on a null field, so only a value actually set by the test
            // overrides the default.
            if (HasChaliceData() && GetChaliceData().chaliceCap is int chaliceCap)
            {
                return chaliceCap;
            }
            // Duplicates the behavior of CHALICE_MAX_AMOUNT
            return Globals.CurrencyBaseStorageAmounts[CurrencyID.Energy];
        }

        public static int GetChaliceStartingCount()
        {
            if (HasChaliceData() && GetChaliceData().startingChaliceCount is int chaliceCount)
            {
                return chaliceCount;
            }
            // Duplicates behavior of CHALICE_PLAYER_ONBOARD_AMOUNT
            return Globals.CurrencyBaseStorageAmounts[CurrencyID.Energy] + 8;
        }

        public static int GetChaliceRefreshDurationInSeconds(int defaultDuration)
        {
            if (HasChaliceData() && GetChaliceData().chaliceRefreshDurationSeconds is int refreshDurationSeconds)
            {
                return refreshDurationSeconds;
            }
            return defaultDuration;
        }

        public static int GetChaliceCostForLevel(string levelId, int defaultCost)
        {
            if (HasChaliceData())
            {
                var chaliceData = GetChaliceData();
                // Per-level cost applies only when the test sent a cost table that contains this
                // level id; otherwise the caller's default is returned.
                if(chaliceData.chaliceCostByLevelId != null && chaliceData.chaliceCostByLevelId.ContainsKey(levelId))
                {
                    return chaliceData.chaliceCostByLevelId[levelId];
                }
            }
            return defaultCost;
        }

        private static ChaliceTestData ParseData(object abTestData)
        {
            JObject abTestJsonObj = abTestData as JObject;
            if (abTestJsonObj == null)
            {
                return null;
            }
            return abTestJsonObj.ToObject<ChaliceTestData>();
        }

        private static string Serialize(ChaliceTestData data)
        {
            try
            {
                return JsonConvert.SerializeObject(data);
            }
            catch (Exception e)
            {
                Debug.LogError("[CHALICE] Exception while serializing chalice data: " + e);
                return null;
            }
        }

        private static ChaliceTestData Deserialize(string chaliceDataString)
        {
            try
            {
                return JsonConvert.DeserializeObject<ChaliceTestData>(chaliceDataString);
            }
            catch (Exception e)
            {
                Debug.LogError("[CHALICE] Exception while deserialing chalice data: " + e);
                return null;
            }
        }

        /// <summary>
        /// Triggers a lazy load, so calling it can populate the cache as a side effect.
        /// </summary>
        private static bool HasChaliceData()
        {
            return GetChaliceData() != null;
        }
    }
}
