/*
 * Collects the game's feature switches and tuning values as static members. The values come from
 * four places: fixed constants, a PlayerPrefs value read once at type initialization, the context
 * store under the mdsettingsctx group with a default when an entry is null, and the LorraVex
 * persistency service with per-key defaults. A few flags are also limited to fixed UTC windows,
 * checked against the clock corrected by the timer service's remote delta. Getters re-read their
 * source on each access, so callers see changed values without caching anything.
 */
using System;
using BrataRen;
using BrataRen.Framework.Context;
using BrataRen.Framework.Services.Database;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.BrataRen.Game.EggBank;
using BrataRen.MergeDragons.Saving;
using BrataRen.VelteNor;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class MergeDragonsAppConfig
    {
        public const string APPLICATION_ID_SERVOGRAM = "YOUR_GAMEBACKEND_APPLICATION_ID";

        public const string APPLICATION_TOKEN_ADJUST  = "YOUR_ADJUST_APP_TOKEN";
        public const string WELLEZO_APP_ID              = "YOUR_APP_ID";
        /// <summary>
        /// Mutable static field, so any code may switch it at runtime.
        /// </summary>
        public static bool COMPLETE_TRANSACTIONS      = true;
        /// <summary>
        /// Read once when the class is first used: a stored 1 gives true, and any other or missing
        /// value gives false; later PlayerPrefs writes are not seen here.
        /// </summary>
        public static bool CHILD_MODE_ON              = PlayerPrefs.GetInt("child_mode_on", 0) == 1;
        /// <summary>
        /// Always true, whatever remote data says.
        /// </summary>
        public static bool PREMIUM_LAND_ENABLED
        {
            get { return true; }
        }

        public static bool STARTER_PACK_ENABLED
        {
            get { return true; }
        }

        public static bool LOCAL_NOTIFICATIONS_ENABLED
        {
            get { return true; }
        }

        public static bool REWARDED_VIDEO_ENABLED
        {
            get { return true; }
        }

        /// <summary>
        /// Whether Alarm bonuses are enabled or not.
        /// Alarm bonuses are like Chalices which can be collected after set time of waiting.
        /// </summary>
        public static bool ALARM_BONUSES_ENABLED
        {
            get
            {
                // A null entry means off; a stored value that is not a boxed bool makes the
                // unboxing cast throw.
                object obj = Context.GetInstance().GetData("mdsettingsctx", "abonus_enabled");
                return (obj != null && ((bool)obj));
            }
        }

        /// <summary>
        /// Data value's range = [Cycle Time Minutes, Cycle Length Days] ; Default = [8, 14]
        /// </summary>
        public static ChaliceTestData CUSTOM_CHALICE_DATA
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "chalice_data");
                // Null when the context has no chalice data, so callers receive null rather than a
                // default.
                return ((obj != null) ? ((ChaliceTestData)obj) : null);
            }
        }

        public static bool RETENTION_CHESTS_ENABLED
        {
            get { return true; }
        }

        public static GGEggBankVariant EGG_BANK_DATA
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "egg_bank");
                // With no context entry, a new default is built on every access: enabled, with
                // flat pricing of 150.
                return (obj != null) ? ((GGEggBankVariant)obj) : new GGEggBankVariant()
                {
                    isEnabled = true,
                    pricing = new GGEggBankVariant.Pricing()
                    {
                        isFlat = true,
                        value = 150
                    }
                };
            }
        }

        public static bool DAILY_QUEST_ENABLED
        {
            get { return true; }
        }

        /// <summary>
        /// This will decide whether to show timed bundles on the shop.
        /// This should NOT enable the flow of the remote timed bundles.
        /// </summary>
        public static bool TIMED_BUNDLE_CHESTS_ENABLED
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "timed_bundle_chests_enabled");
                return (obj != null && ((bool)obj));
            }
        }

        /// <summary>
        /// This state will decide whether to use the predefined resources aka timed bundles from the client or from the GS/ABM
        /// </summary>
        public static int PREMIUM_TIMED_BUNDLE_CHESTS_STATE
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "premium_timed_bundle_chests_state");

                // Unset means state 0; a set entry must be a boxed int.
                return ((obj != null) ? (int)obj : 0);
            }
        }
        public static int RV_CHALICE_REWARD
        {
            // Read from the persistency service on every access; the second argument is the
            // default handed to the service.
            get { return LorraVex.GetDB().GetInt("rv_chalice_reward", 1); }
        }

        public static int RV_CHALICE_COOLDOWN
        {
            get { return LorraVex.GetDB().GetInt("rv_chalice_cooldown", -1); }
        }

        public static int RV_CHALICE_DAILY_THRESHOLD
        {
            get { return LorraVex.GetDB().GetInt("rv_chalice_daily_limit", 2); }
        }

        public static int RV_DRAGON_SLEEP_COOLDOWN
        {
            get { return LorraVex.GetDB().GetInt("rv_dragon_sleep_cooldown", 1440); }
        }

        public static int RV_DRAGON_SLEEP_DAILY_THRESHOLD
        {
            get { return LorraVex.GetDB().GetInt("rv_dragon_sleep_limit", 2); }
        }

		public static string FRIENDS_INVITE_URL
        {
            get { return LorraVex.GetDB().GetString("friends_invite_url", "http://game.example/invite"); }
        }

        /// <summary>
        /// The flag to be used to roll out the challenge level
        /// </summary>
        public static bool CHALLENGE_LEVELS_ENABLED
        {
            get { return true; }
        }

        public static bool CHALLENGE_LEVELS_OPTIONAL
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "challenge_levels_optional");
                return (obj != null && ((bool)obj));
            }
        }
		
		public static int PREMIUM_LAND_2_STATE
		{
			get
			{
                // This Function simulates Premium Land 2 feature in a certain date range without ABM.
				
				if(LorraVex.GetGameBackendService().IsAvailable)
				{
					// UTC now plus the timer service's remote delta in seconds, so the window
					// follows the corrected clock rather than the raw device clock.
					DateTime currentTimeUTC = System.DateTime.UtcNow;
					currentTimeUTC = currentTimeUTC.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);

					DateTime pl2StartDate = new DateTime(2018, 7, 31, 10, 0, 0, DateTimeKind.Utc);
					DateTime pl2EndDate = new DateTime(2018, 8, 9, 10, 0, 0, DateTimeKind.Utc);
					// Both bounds are exclusive: inside the window the state is 3, and outside it,
					// or with the backend unavailable, it is 2.
					if (pl2StartDate < currentTimeUTC && currentTimeUTC < pl2EndDate)
						return 3;
				}
				
				return 2;
			}
		}

        public static bool BABY_DRAGON_PACK_2_ENABLED
        {
            get
            {
                // Needs both the backend and the database; otherwise the pack is off.
                if (LorraVex.GetGameBackendService().IsAvailable && LorraVex.GetDB() != null)
                {
                    DateTime currentTimeUTC = DateTime.UtcNow;
                    currentTimeUTC = currentTimeUTC.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);

                    DateTime bdp2EndDate = new DateTime(2018, 9, 25, 23, 59, 59, DateTimeKind.Utc);
                    // True only before the fixed UTC end and only when the database flag is set;
                    // the flag's default is false.
                    return (currentTimeUTC < bdp2EndDate) && LorraVex.GetDB().GetBool("baby_dragon_pack_two_enabled", false);
                }

                return false;
            }
        }

        public static bool BABY_DRAGON_PACK_3_ENABLED
        {
            get
            {
                if (LorraVex.GetGameBackendService().IsAvailable && LorraVex.GetDB() != null)
                {
                    DateTime currentTimeUTC = DateTime.UtcNow;
                    currentTimeUTC = currentTimeUTC.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);

                    DateTime bdp3StartDate = new DateTime(2019, 5, 8, 07, 0, 0, DateTimeKind.Utc);
                    DateTime bdp3EndDate = new DateTime(2019, 5, 13, 07, 0, 0, DateTimeKind.Utc);
                    // The exclusive UTC window and the database flag must both hold.
                    return (bdp3StartDate < currentTimeUTC && currentTimeUTC < bdp3EndDate) && LorraVex.GetDB().GetBool("baby_dragon_pack_three_enabled", false);
                }

                return false;
            }
        }

		public static bool MANUAL_WAKE_SLEEP_ENABLED
		{
			get
			{
				object obj = Context.GetInstance().GetData("mdsettingsctx", "dragon_sleep_manual_control_enabled");
				return (obj != null && ((bool)obj));
			}
		}
		
		public static int PREMIUM_SHOP_2_STATE
		{
			get
			{
				return 1;
			}
		}

        public static bool CHALLENGE_LEVEL_VERSION_2_ACTIVE
        {
            get
            {
                // Derived from the variant number, so with the fixed 1 below it is true.
                return CHALLENGE_LEVEL_VERSION_2_VARIANT != 0;
            }
        }

        public static int CHALLENGE_LEVEL_VERSION_2_VARIANT
        {
            get
            {
                return 1; // Normal
            }
        }

        public static ChallengeLevelV2VariantID CHALLENGE_LEVEL_VARIANT
        {
            get
            {
                if (CHALLENGE_LEVEL_VERSION_2_ACTIVE)
                {
                    // Variant numbers shift down by one, so the fixed 1 maps to enum value 0.
                    return (ChallengeLevelV2VariantID)(CHALLENGE_LEVEL_VERSION_2_VARIANT - 1);
                }

                // Reached only when the variant number is 0.
                return ChallengeLevelV2VariantID.Variant2_Normal;
            }
        }
        
        public static int PURPLE_STARS_AB_TEST
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "purple_star_drop_rate");
                // Unset gives 0.
                return (obj != null ? (int)obj : 0);
            }
        }

        public static bool ASSET_BUNDLE_ENABLED
        {
            get { return LorraVex.GetDB().GetBool("asset_bundle_enabled", true); }
        }
        
        public static bool PROGRESS_LOSS_DETECTION_ENABLED
        {
            get { return LorraVex.GetDB().GetBool("ploss_detection_enabled", true); }
        }

		/// <summary>
		///Enables Loot Box feature. Loot box feature provides display of information about chest drop rates and contents or each chest after opened. 
		/// </summary>
		public static bool LOOT_BOX_INFO_ENABLED
		{
			// The key name comes from MDConsts; the default is off.
			get { return LorraVex.GetDB().GetBool(MDConsts.LOOT_BOX_INFO_ENABLED_FIELD, false); }
		}
		
        public static bool UPDATE_OPTIMISATION_ENABLED
        {
            get { return LorraVex.GetDB().GetBool(MDConsts.UPDATE_OPTIMISATION_ENABLED, true); }
        }

        public static int FRIENDS_NOTIFICATIONS_POLLING_INTERVAL
        {
            get { return LorraVex.GetDB().GetInt(MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD, MDConsts.FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_DEFAULT); }
        }

        public static bool UPLOAD_CAMP_TO_NAKAMA_ENABLED
        {
            get { return LorraVex.GetDB().GetBool(MDConsts.UPLOAD_CAMP_TO_NAKAMA, false); }
        }
		
        public static bool FRIEND_REPORTING_ENABLED
        {
            get { return LorraVex.GetDB().GetBool(MDConsts.REPORTING_ENABLED, true); }
        }

        public static bool CRM_SERVER_ATTRIBUTES_ENABLED
        {
            // Reads a value held in MDConsts instead of the persistency service.
            get { return MDConsts.crmUseServerAttributes; }
        }

        /// <summary>
        /// Is used to test in-bundle flow for assets
        /// </summary>
        public static bool IN_BUNDLE_TEST
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "download_asset_bundles");
                return (obj != null && (bool)obj);
            }
        }

        /// <summary>
        /// Is used to test remote timed bundles.
        /// </summary>
        public static bool REMOTE_TIMED_BUNDLES_ENABLED
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "remote_bundles_enabled");
                return (obj != null && (bool)obj);
            }
        }

        /// <summary>
        /// Multiplier for locked chest appearance
        /// </summary>
        public static float LOCKED_CHEST_APPEARANCE_MULTIPLIER
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "locked_chest_appearance");
                // The entry must be a boxed float; a boxed double or int makes the unboxing cast
                // throw instead of converting.
                return (obj != null ? (float)obj : 1.0f);
            }
        }

        /// <summary>
        /// Multiplier for locked chest appearance frequency
        /// </summary>
        public static float LOCKED_CHEST_FREQUENCY_MULTIPLIER
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "locked_chest_frequency");
                return (obj != null ? (float)obj : 1.0f);
            }
        }

        /// <summary>
        /// Constant for locked chest tier.
        /// </summary>
        public static float LOCKED_CHEST_TIER_CONST
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "locked_chest_tier");
                // Unset gives 2, widened to float.
                return (obj != null ? (float)obj : 2);
            }
        }

        public static int KALA_REFRESH_TIME
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "kala_refresh_time");
                // Unset gives 24.
                return (obj != null ? (int)obj : 24);
            }
        }

        public static int AUTO_SAVE_INTERVAL
        {
            get
            {
                // Returns 300 when the service is missing, and the same 300 is passed as the
                // service default, so both paths agree.
                IPersistencyService service = LorraVex.GetDB();
                if (service != null)
                {
                    return service.GetInt("autoSaveInterval", 300);
                }
                return 300;
            }
        }

        public static int PROGRESSION_HOME_DUPE_DURATION
        {
            get
            {
                IPersistencyService service = LorraVex.GetDB();
                if (service != null)
                {
                    return service.GetInt("progressionDupeDurationHome", 3600);
                }
                return 3600;
            }
        }

        public static int PROGRESSION_EVENT_DUPE_DURATION
        {
            get
            {
                IPersistencyService service = LorraVex.GetDB();
                if (service != null)
                {
                    return service.GetInt("progressionDupeDurationEvent", 600);
                }
                return 600;
            }
        }

        public static float CHEST_PRICE_MULTIPLIER
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "locked_chest_cost");
                return (obj != null ? (float)obj : 1.0f);
            }
        }

        /// <summary>
        /// The numbers match the ints stored under nest_drop_variant.
        /// </summary>
        public enum NestDropVariant : int
        {
            Control = 0,
            Balanced = 1,
            High = 2,
        }

        public static NestDropVariant NEST_DROP_TEST_VARIANT
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "nest_drop_variant");
                // Any int is cast without a range check, so a value outside 0 to 2 gives an
                // unnamed NestDropVariant.
                return (obj != null) ? (NestDropVariant)((int)obj) : NestDropVariant.Control;
            }
        }

        public static float LOW_COST_SKIP_CAMP_QUEST_MULTIPLIER
        {
            get
            {
                object obj = Context.GetInstance().GetData("mdsettingsctx", "skip_camp_quest_variant");
                if(obj == null) return 1.0f;

                float resultValue;
                try
                {
                    // Unlike the other getters, a failed cast is recorded through
                    // Globals.RecordException and answered with 1.0f; e.g. a boxed double 1.5
                    // cannot be unboxed as float, so the result is 1.0f.
                    resultValue = (float) obj;
                }
                catch (Exception)
                {
                    Globals.RecordException("Failed to cast A/B test value", $"Skip Camp Quest A/B test multiplier value is not valid for casting to float : {obj} handling gracefully.", null);
                    resultValue = 1.0f;
                }
                return resultValue;
            }
        }
    }
}
