/*
 * Copies A/B test variant values into two stores: the persistent database and the in-memory
 * Context under its settings section. On registration success,
 * PersistAndLoadToContextABTestConfigOnRegisterSuccess walks the registered test's variant
 * dictionary, rejects keys absent from REGISTERED_AB_TEST_FEATURES, parses each value to the type
 * its switch case expects (bool, int, float or a JSON object) and writes it through a SetData
 * overload that updates both stores. ReadPersistedABTestConfigToContext later rebuilds Context
 * from the database alone, reading each key under its current name or, if that is absent, its
 * legacy settings name, with per-key defaults. DeleteAllABTestData removes both names of each
 * registered key from both stores.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;


namespace BrataRen.MergeDragons
{
    public static class GGABTestUtils
    {
		static LogWriter logger = GGLogger.GetLogWriter(typeof(GGABTestUtils));
		
		/// <summary>
		/// Keys accepted from the server variant data; any other key is reported and skipped.
		/// DeleteAllABTestData clears exactly these keys. A key added here also needs a case in the
		/// persist switch and a read in ReadPersistedABTestConfigToContext, or it is accepted but
		/// never stored or restored.
		/// </summary>
		public static List<string> REGISTERED_AB_TEST_FEATURES = new List<string>() {
			GGConstants.AB_TEST_KEY_STARTER_PACK_ENABLED,
			GGConstants.AB_TEST_KEY_PREMIUM_LAND_ENABLED,
			GGConstants.AB_TEST_KEY_LOCAL_NOTIFICATION_ENABLED,
			GGConstants.AB_TEST_KEY_REWARD_VIDEO_ENABLED,
			GGConstants.AB_TEST_KEY_CHALICE,
			GGConstants.AB_TEST_KEY_LOCK_BONUS_ENABLED,
			GGConstants.AB_TEST_KEY_RETENTION_CHESTS_ENABLED,
			GGConstants.AB_TEST_KEY_QUEST_ENABLED,
			GGConstants.AB_TEST_KEY_TIMED_CHEST_BUNDLES_ENABLED,
			GGConstants.AB_TEST_KEY_PREMIUM_TIMED_CHEST_BUNDLES,
			GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_ENABLED,
			GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL,
			GGConstants.AB_TEST_KEY_PREMIUM_LAND,
			GGConstants.AB_TEST_KEY_PREMIUM_SHOP,
			GGConstants.AB_TEST_KEY_CHALLENGE_VERSION,
			GGConstants.AB_TEST_KEY_LOCAL_CHEST_MERGE,
			GGConstants.AB_TEST_KEY_PURPLE_STAR_DROP_RATE,
			GGConstants.AB_TEST_KEY_INITIAL_GEM_AMOUNT,
			GGConstants.AB_TEST_KEY_REMOTE_BUNDLES_ENABLED,
			GGConstants.AB_TEST_KEY_LOCKED_CHEST_APPEARANCE,
			GGConstants.AB_TEST_KEY_LOCKED_CHEST_FREQUENCY,
			GGConstants.AB_TEST_KEY_LOCKED_CHEST_TIER,
			GGConstants.AB_TEST_KEY_KALA_REFRESH_TIME,
			GGConstants.AB_TEST_KEY_EGG_BANK,
			GGConstants.AB_TEST_KEY_PEPPE_ENABLED,
			GGConstants.AB_TEST_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED,
			GGConstants.AB_TEST_KEY_DOWNLOAD_ASSET_BUNDLES,
			GGConstants.AB_TEST_KEY_LOCKED_CHEST_COST,
			GGConstants.AB_TEST_KEY_NEST_DROP,
			GGConstants.AB_TEST_KEY_SKIP_CAMP_QUEST,
		};
        /// <summary>
        /// Values that fail to parse as their case's type are dropped without logging, so any value
        /// stored earlier under that key stays in the database and Context unchanged.
        /// </summary>
        public static void PersistAndLoadToContextABTestConfigOnRegisterSuccess()
        {
			logger.Info("Persisting ABTest configuration on Register success and loading it to Context.");
            // A null test or an empty variant dictionary skips the whole loop and only the two log
            // lines are written.
            ABTestInstanceData abTestInstance = LorraVex.GetABTestService().GetRegisteredTest();
            Dictionary<string, object> abData = abTestInstance != null ? abTestInstance.VariandDataAsDict : null;
            if (abData != null && abData.Count > 0)
            {
                foreach (var data in abData)
                {
                    // Empty or null keys cannot be matched to a feature, so they are passed over
                    // without a report.
                    if (string.IsNullOrEmpty(data.Key))
                    {
                        continue;
                    }

                    string dataKey = data.Key;

					// An unknown key is both recorded through Globals.RecordException and logged
					// as an error, including the test slug so the offending test can be found, and
					// it is never written to either store.
					if (!REGISTERED_AB_TEST_FEATURES.Contains(dataKey))
					{
						string message = string.Format("Unregistered feature {0} coming from test {1}", dataKey, abTestInstance.TestSlug);
						Globals.RecordException("Unknown AB test feature", message);
						Debug.LogError(message);
						continue;
					}
					
                    // Declared once outside the switch and reused as the out targets of every
                    // TryParse case.
                    bool dataBool;
                    int dataInt;
                    float dataFloat;

					// Every key in REGISTERED_AB_TEST_FEATURES has a case here; a registered key
					// without one would pass the check above yet store nothing.
					switch (data.Key)
					{
						case GGConstants.AB_TEST_KEY_STARTER_PACK_ENABLED:
						{
							// bool.TryParse accepts "true" or "false" in any letter case, with
							// surrounding whitespace allowed; values such as "1" or "yes" fail and
							// the key is not stored.
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_PREMIUM_LAND_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCAL_NOTIFICATION_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_REWARD_VIDEO_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_CHALICE:
						{
							// The chalice value goes through ChaliceTestManager instead of
							// SetData, and Context receives the manager's read-back of it rather
							// than the raw variant value.
							ChaliceTestManager.SetChaliceData(data.Value);
							Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_CHALICE, ChaliceTestManager.GetChaliceData(), true);
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCK_BONUS_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_RETENTION_CHESTS_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_QUEST_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_TIMED_CHEST_BUNDLES_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_PREMIUM_TIMED_CHEST_BUNDLES:
						{
							// int.TryParse accepts whole numbers only: "2" is stored as 2, while
							// "2.0" or "2.5" fail and the key is skipped.
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_PREMIUM_LAND:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_PREMIUM_SHOP:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_CHALLENGE_VERSION:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCAL_CHEST_MERGE:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_PURPLE_STAR_DROP_RATE:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_INITIAL_GEM_AMOUNT:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_REMOTE_BUNDLES_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCKED_CHEST_APPEARANCE:
						{
							// float.TryParse takes decimals as well as whole-number strings, so
							// "2" is stored as 2f here.
							if (float.TryParse(data.Value.ToString(), out dataFloat))
							{
								GGABTestUtils.SetData(dataKey, dataFloat);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCKED_CHEST_FREQUENCY:
						{
							if (float.TryParse(data.Value.ToString(), out dataFloat))
							{
								GGABTestUtils.SetData(dataKey, dataFloat);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCKED_CHEST_TIER:
						{
							if (float.TryParse(data.Value.ToString(), out dataFloat))
							{
								GGABTestUtils.SetData(dataKey, dataFloat);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_KALA_REFRESH_TIME:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_EGG_BANK:
						{
							// Only a JSON object value is accepted; a plain string, even one
							// holding JSON text, yields null from the cast and nothing is stored.
							JObject egbBankConfigObj = data.Value as JObject;
							if (egbBankConfigObj != null)
							{
								try
								{
									GGEggBankVariant eggBankVariant = egbBankConfigObj.ToObject<GGEggBankVariant>();
									// The cast to object selects the object overload, which stores
									// JSON text in the database; GetDataFromDb deserialises it on
									// the read path.
									GGABTestUtils.SetData(dataKey, (object)eggBankVariant);
								}
								catch (Exception e)
								{
									// A conversion error is logged and the key is skipped, leaving
									// any earlier stored variant in place.
									Debug.LogException(e);
								}
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_PEPPE_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_DOWNLOAD_ASSET_BUNDLES:
						{
							if (bool.TryParse(data.Value.ToString(), out dataBool))
							{
								GGABTestUtils.SetData(dataKey, dataBool);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_LOCKED_CHEST_COST:
						{
							if (float.TryParse(data.Value.ToString(), out dataFloat))
							{
								GGABTestUtils.SetData(dataKey, dataFloat);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_NEST_DROP:
						{
							if (int.TryParse(data.Value.ToString(), out dataInt))
							{
								GGABTestUtils.SetData(dataKey, dataInt);
							}
							break;
						}
						case GGConstants.AB_TEST_KEY_SKIP_CAMP_QUEST:
						{
							if (float.TryParse(data.Value.ToString(), out dataFloat))
							{
								GGABTestUtils.SetData(dataKey, dataFloat);
							}
							break;
						}
					}
                }
            }
			logger.Info("Persisting ABTest configuration on Register success and loading it to Context completed.");
		}

		/// <summary>
		/// Each SetData overload writes the key to the database with the matching typed setter,
		/// then to the Context settings section; both calls pass true as their last argument.
		/// </summary>
		public static void SetData(string key, float value)
        {
            LorraVex.GetDB().SetFloat(key, value, true);
            Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, key, value, true);
        }

        public static void SetData(string key, int value)
        {
            LorraVex.GetDB().SetInt(key, value, true);
            Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, key, value, true);
        }

        /// <summary>
        /// The database receives the JSON serialisation while Context receives the live object, so
        /// only the database copy needs GetDataFromDb to turn it back into a typed value.
        /// </summary>
        public static void SetData(string key, object value)
        {
            LorraVex.GetDB().SetString(key, JsonConvert.SerializeObject(value), true);
            Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, key, value, true);
        }

        public static void SetData(string key, bool value)
        {
            LorraVex.GetDB().SetBool(key, value, true);
            Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, key, value, true);
        }

		/// <summary>
		/// Runs DeleteData over every registered key, so both current and legacy names are cleared
		/// from the database and Context.
		/// </summary>
		public static void DeleteAllABTestData()
		{
			REGISTERED_AB_TEST_FEATURES.ForEach(DeleteData);
		}
		
		/// <summary>
		/// Removes the legacy name first; when a legacy mapping exists the names differ and the
		/// current name is removed too. A key with no mapping, such as
		/// AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL, maps to itself and is removed once.
		/// </summary>
		public static void DeleteData(string key)
		{
			string validatedKey = GetLegacySettingsKeyForABTestKey(key);
			LorraVex.GetDB().Remove(validatedKey);
			Context.GetInstance().RemoveData(GGConstants.CTX_SETTINGS, validatedKey);

			if (validatedKey != key)
			{
				LorraVex.GetDB().Remove(key);
				Context.GetInstance().RemoveData(GGConstants.CTX_SETTINGS, key);
			}
		}

        /// <summary>
        /// Needs no server data: Context is filled from the database only. When neither name of a
        /// key exists, bools default to false and most ints to 0, while the locked chest
        /// appearance, frequency and cost and skip camp quest default to 1f, the locked chest tier
        /// to 2f and the kala refresh time to 24.
        /// </summary>
        public static void ReadPersistedABTestConfigToContext()
        {
			logger.Info("Reading persisted ABTest configuration to Context.");
			
			IPersistencyService databaseService = LorraVex.GetDB();


			// ValidateKey picks the name to read, but Context always receives the value under the
			// current key, so a value stored only under its legacy name moves to the current key
			// in Context.
			bool spEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_STARTER_PACK_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_STARTER_PACK_ENABLED, spEnabled, true);

			bool plEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_PREMIUM_LAND_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_PREMIUM_LAND_ENABLED, plEnabled, true);

			bool lnEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_LOCAL_NOTIFICATION_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCAL_NOTIFICATION_ENABLED, lnEnabled, true);

			bool rvEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_REWARD_VIDEO_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_REWARD_VIDEO_ENABLED, rvEnabled, true);

			bool abEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_LOCK_BONUS_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCK_BONUS_ENABLED, abEnabled, true);

			bool retentionChestsEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_RETENTION_CHESTS_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_RETENTION_CHESTS_ENABLED, retentionChestsEnabled, true);

			bool dqEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_QUEST_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_QUEST_ENABLED, dqEnabled, true);

			bool remoteBundlesEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_REMOTE_BUNDLES_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_REMOTE_BUNDLES_ENABLED, remoteBundlesEnabled, true);

			bool tcbEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_TIMED_CHEST_BUNDLES_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_TIMED_CHEST_BUNDLES_ENABLED, tcbEnabled, true);

			int timedChestBundlesEnabled = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_PREMIUM_TIMED_CHEST_BUNDLES), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_PREMIUM_TIMED_CHEST_BUNDLES, timedChestBundlesEnabled, true);

			bool challengeLevelsEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_ENABLED, challengeLevelsEnabled, true);

			bool challengeLevelsOptional = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL, challengeLevelsOptional, true);

			int premiumLand2Val = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_PREMIUM_LAND), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_PREMIUM_LAND, premiumLand2Val, true);

			int premiumShop2Val = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_PREMIUM_SHOP), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_PREMIUM_SHOP, premiumShop2Val, true);

			int challengeLevelsV2 = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_CHALLENGE_VERSION), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_CHALLENGE_VERSION, challengeLevelsV2, true);

			int localChestChestMergeVal = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_LOCAL_CHEST_MERGE), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCAL_CHEST_MERGE, localChestChestMergeVal, true);

			int purpleStarDropRate = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_PURPLE_STAR_DROP_RATE), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_PURPLE_STAR_DROP_RATE, purpleStarDropRate, true);

			float lockedChestAppearance = databaseService.GetFloat(ValidateKey(GGConstants.AB_TEST_KEY_LOCKED_CHEST_APPEARANCE), 1f);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCKED_CHEST_APPEARANCE, lockedChestAppearance, true);

			float lockedChestFrequency = databaseService.GetFloat(ValidateKey(GGConstants.AB_TEST_KEY_LOCKED_CHEST_FREQUENCY), 1f);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCKED_CHEST_FREQUENCY, lockedChestFrequency, true);

			float lockedChestTier = databaseService.GetFloat(ValidateKey(GGConstants.AB_TEST_KEY_LOCKED_CHEST_TIER), 2f);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCKED_CHEST_TIER, lockedChestTier, true);

			int kalaRefreshTime = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_KALA_REFRESH_TIME), 24);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_KALA_REFRESH_TIME, kalaRefreshTime, true);

			// When nothing is stored or the JSON fails to parse, GetDataFromDb returns null and
			// null is written to Context for this key.
			GGEggBankVariant? eggBankVariant = GetDataFromDb<GGEggBankVariant?>(ValidateKey(GGConstants.AB_TEST_KEY_EGG_BANK));
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_EGG_BANK, eggBankVariant, true);

			bool peppeEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_PEPPE_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_PEPPE_ENABLED, peppeEnabled, true);

			bool dragonSleepManualControlEnabled = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED, dragonSleepManualControlEnabled, true);

			bool downloadAssetBundles = databaseService.GetBool(ValidateKey(GGConstants.AB_TEST_KEY_DOWNLOAD_ASSET_BUNDLES), false);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_DOWNLOAD_ASSET_BUNDLES, downloadAssetBundles, true);

			float lockedChestCost = databaseService.GetFloat(ValidateKey(GGConstants.AB_TEST_KEY_LOCKED_CHEST_COST), 1f);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_LOCKED_CHEST_COST, lockedChestCost, true);
			
			int nestDropVariant = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_NEST_DROP), 0);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_NEST_DROP, nestDropVariant, true);
			
			var skipCampQuestVariant = databaseService.GetFloat(ValidateKey(GGConstants.AB_TEST_KEY_SKIP_CAMP_QUEST), 1f);
			Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_SKIP_CAMP_QUEST, skipCampQuestVariant, true);
			
			// The chalice entry is written only when a stored value exists under either name, and
			// its content comes from ChaliceTestManager rather than from a database read here.
			if (databaseService.HasKey(ValidateKey(GGConstants.AB_TEST_KEY_CHALICE)))
			{
				Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_CHALICE, ChaliceTestManager.GetChaliceData(), true);
			}

			// -1 marks a missing value: in that case no entry is written, so any initial gem
			// amount already in Context is kept.
			int initialGemAmount = databaseService.GetInt(ValidateKey(GGConstants.AB_TEST_KEY_INITIAL_GEM_AMOUNT), -1);
			if (initialGemAmount != -1)
            {
				Context.GetInstance().PutData(GGConstants.CTX_SETTINGS, GGConstants.AB_TEST_KEY_INITIAL_GEM_AMOUNT, initialGemAmount, true);
			}
			
			logger.Info("Reading persisted ABTest configuration to Context completed.");
        }

        /// <summary>
        /// A missing or empty string returns default(T); malformed JSON is logged and also returns
        /// default(T), so callers cannot tell the two apart.
        /// </summary>
        private static T GetDataFromDb<T>(string key)
        {
            // Reads with a null default so that an absent key falls into the empty check below.
            string dataString = LorraVex.GetDB().GetString(key, null);
            if (string.IsNullOrEmpty(dataString))
            {
                return default(T);
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(dataString);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return default(T);
            }
        }

        /// <summary>
        /// Prefers the current key when the database has it. Otherwise it returns the legacy name
        /// even if that is absent too, and the caller's typed getter then supplies its default,
        /// e.g. no kala refresh entry under either name gives GetInt(legacy, 24) = 24.
        /// </summary>
        private static string ValidateKey(string key)
		{
            return !LorraVex.GetDB().HasKey(key) ? GetLegacySettingsKeyForABTestKey(key) : key;
        }

        /// <summary>
        /// Maps each current A/B key to the settings name used for the same value under the older
        /// scheme; the read path and DeleteData both rely on it.
        /// </summary>
        private static string GetLegacySettingsKeyForABTestKey(string abKey)
        {
            switch (abKey)
            {
				case GGConstants.AB_TEST_KEY_STARTER_PACK_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_STARTER_PACK_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_PREMIUM_LAND_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_PREMIUM_LAND_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_LOCAL_NOTIFICATION_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_LOCAL_NOTIFICATION_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_REWARD_VIDEO_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_REWARD_VIDEO_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_CHALICE:
				{
					return GGConstants.SETTINGS_KEY_CHALICE_DATA;
				}

				case GGConstants.AB_TEST_KEY_LOCK_BONUS_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_LOCK_BONUS_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_RETENTION_CHESTS_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_RETENTION_CHESTS_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_QUEST_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_QUEST_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_TIMED_CHEST_BUNDLES_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_TIMED_CHEST_BUNDLES_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_PREMIUM_TIMED_CHEST_BUNDLES:
				{
					return GGConstants.SETTINGS_KEY_PREMIUM_TIMED_CHEST_BUNDLES;
				}

				case GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_CHALLENGE_LEVELS_ENABLED;
				}

				// Skipping case GGConstants.AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL:

				case GGConstants.AB_TEST_KEY_PREMIUM_LAND:
				{
					return GGConstants.SETTINGS_KEY_PREMIUM_LAND_2;
				}

				case GGConstants.AB_TEST_KEY_PREMIUM_SHOP:
				{
					return GGConstants.SETTINGS_KEY_PREMIUM_SHOP_2;
				}

				case GGConstants.AB_TEST_KEY_CHALLENGE_VERSION:
				{
					return GGConstants.SETTINGS_KEY_CHALLENGE_VERSION_2;
				}

				case GGConstants.AB_TEST_KEY_LOCAL_CHEST_MERGE:
				{
					return GGConstants.SETTINGS_KEY_LOCAL_CHEST_MERGE_VARIANT;
				}

				case GGConstants.AB_TEST_KEY_PURPLE_STAR_DROP_RATE:
				{
					return GGConstants.SETTINGS_KEY_PURPLE_STAR_DROP_RATE;
				}

				case GGConstants.AB_TEST_KEY_INITIAL_GEM_AMOUNT:
				{
					return GGConstants.SETTINGS_KEY_INITIAL_GEM_AMOUNT;
				}

				case GGConstants.AB_TEST_KEY_REMOTE_BUNDLES_ENABLED:
				{
					// This legacy name is a literal string rather than a GGConstants entry.
					return "remote_bundles_enabled";
				}

				case GGConstants.AB_TEST_KEY_LOCKED_CHEST_APPEARANCE:
				{
					return GGConstants.SETTINGS_KEY_LOCKED_CHEST_APPEARANCE;
				}

				case GGConstants.AB_TEST_KEY_LOCKED_CHEST_FREQUENCY:
				{
					return GGConstants.SETTINGS_KEY_LOCKED_CHEST_FREQUENCY;
				}

				case GGConstants.AB_TEST_KEY_LOCKED_CHEST_TIER:
				{
					return GGConstants.SETTINGS_KEY_LOCKED_CHEST_TIER;
				}

				case GGConstants.AB_TEST_KEY_KALA_REFRESH_TIME:
				{
					return GGConstants.SETTINGS_KEY_KALA_REFRESH_TIME;
				}

				case GGConstants.AB_TEST_KEY_EGG_BANK:
				{
					return GGConstants.SETTINGS_KEY_EGG_BANK_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_PEPPE_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_PEPPE_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED:
				{
					return GGConstants.SETTINGS_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED;
				}

				case GGConstants.AB_TEST_KEY_DOWNLOAD_ASSET_BUNDLES:
				{
					return GGConstants.SETTINGS_KEY_DOWNLOAD_ASSET_BUNDLES;
				}

				case GGConstants.AB_TEST_KEY_LOCKED_CHEST_COST:
				{
					return GGConstants.SETTINGS_KEY_LOCKED_CHEST_COST;
				}
				
				case GGConstants.AB_TEST_KEY_NEST_DROP:
				{
					return GGConstants.SETTINGS_KEY_NEST_DROP_VARIANT;
				}
				case GGConstants.AB_TEST_KEY_SKIP_CAMP_QUEST:
				{
					return GGConstants.SETTINGS_KEY_SKIP_CAMP_QUEST;
				}
            }
			
			// Keys with no legacy name, including unknown ones, map to themselves, which makes
			// ValidateKey and DeleteData fall back to the current key.
			return abKey;
        }
    }
}
