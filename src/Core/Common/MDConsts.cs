/*
 * Central table of keys and tuning values: remote-config field names and defaults, feature-toggle
 * names, CRM product keys, store and funnel identifiers, settings-context keys and A/B-test keys.
 * Nothing here computes anything. Other code looks values up by these strings, so the string
 * value, not the constant's name, is what readers and writers must agree on. ContextInitializer
 * uses SETTINGS__CONTEXT_KEY, three SETTINGS__KEY__ entries and the CRM product keys to build its
 * contexts. Most members are const and get copied into calling assemblies at compile time; a few
 * are static fields read at run time.
 */
using BrataRen.Framework.Common;

namespace BrataRen.VelteNor {
    /// <summary>
    /// Static, so it can't be instantiated; the nested classes CRMModuleRedeeemProductKeys and
    /// CRMModuleReturnProductKeys group the CRM product keys.
    /// </summary>
    public static class MDConsts {

        public const int EVENT_POPUP_DRAGON_POWER = 7;

        /// <summary>
        /// Declared static readonly because C# arrays can't be const. readonly fixes only the
        /// reference, so every reader shares this one array and its elements stay writable. It
        /// holds six entries: index 0 is 170, and indexes 1 to 5 double from 20 up to 320, so index
        /// 0 sits outside the doubling.
        /// </summary>
        public static readonly int[] EVENT_DOUBLE_SPIN_COSTS = new int[] { 170, 20, 40, 80, 160, 320 };

        /// <summary>
        /// A float, so multiplying it by an integer count gives a fraction the caller has to round
        /// or truncate; for 10 units the product is 1.5.
        /// </summary>
        public const float GEM_COST_PER_EVENT_CURRENCY_EVENT_OVER_OFFER = 0.15f;
        public const int NUMBER_OF_REWARDS_TO_UNLOCK_EVENT_OVER_OFFER = 3;

        /// <summary>
        /// The *_DEFAULT and *_FIELD constants in this class match by name only. No code here ties
        /// a field name to its default, so each reader has to apply both itself.
        /// </summary>
        public const int AUTO_SAVE_INTERVAL_DEFAULT = 300;
        public const string AUTO_SAVE_INTERVAL_FIELD = "autoSaveInterval";

        /// <summary>
        /// A camelCase remote field name, while the toggle names below use snake_case; each is
        /// matched by its exact string.
        /// </summary>
        public const string BABY_DRAGON_PACK_TWO_FIELD = "enableBabyDragonPackTwo";
        //-- toggle
        public const string BABY_DRAGON_PACK_TWO_TOGGLE = "baby_dragon_pack_two_enabled";
        public const string BABY_DRAGON_PACK_THREE_TOGGLE = "baby_dragon_pack_three_enabled";
        public const string ASSET_BUNDLE_ENABLED = "asset_bundle_enabled";

        public const string MINUTE_TRACKING_ENABLED = "minute_tracking_enabled";

        public const string PROGRESS_LOSS_DETECTION_ENABLED = "ploss_detection_enabled";

        //-- EOS TEST
        public const string USE_EOS_FOR_EVENTS = "use_eos_for_events";

        //-- RV ASSIGNEMNT TESTS
        public const string RV_CHALICE_REWARD = "rv_chalice_reward";
        public const string RV_CHALICE_COOLDOWN = "rv_chalice_cooldown";
        /// <summary>
        /// The RV_ keys come as cooldown and daily-limit pairs. The THRESHOLD constants hold
        /// strings ending in "limit", so config must use those exact values, not the constant
        /// names.
        /// </summary>
        public const string RV_CHALICE_DAILY_THRESHOLD = "rv_chalice_daily_limit";
        public const string RV_DRAGON_SLEEP_COOLDOWN = "rv_dragon_sleep_cooldown";
        public const string RV_DRAGON_SLEEP_DAILY_THRESHOLD = "rv_dragon_sleep_limit";

        // Friend invite url
        public const string FRIENDS_INVITE_URL = "friends_invite_url";
        
        /// <summary>
        /// Redeem keys that select a CRM redeem-code handler. ContextInitializer registers GEM,
        /// STONE and EMBLEM in its redeemcodeimpl map; GEM_PACK_30_DAY and ITEM get no handler
        /// there.
        /// </summary>
        public static class CRMModuleRedeeemProductKeys {
            public const string GEM = "veltenor_gem";
            public const string EMBLEM = "veltenor_coin";
            public const string STONE = "veltenor_stone";
            public const string GEM_PACK_30_DAY = "veltenor_gempack30day";
            public const string ITEM = "veltenor_item";
        }

        /// <summary>
        /// Each return key is the matching redeem key plus "_return", so all ten strings differ.
        /// The redeemcodeimpl dictionary in ContextInitializer mixes both sets in one collection
        /// initializer, whose Add throws ArgumentException on a duplicate key, so any change here
        /// must keep every string distinct.
        /// </summary>
        public static class CRMModuleReturnProductKeys {
            public const string GEM = "veltenor_gem_return";
            public const string EMBLEM = "veltenor_coin_return";
            public const string STONE = "veltenor_stone_return";
            public const string GEM_PACK_30_DAY = "veltenor_gempack30day_return";
            public const string ITEM = "veltenor_item_return";
        }

        public const int FRIENDS_REPORT_MIN_CHARACTER = 1;

        /// <summary>
        /// Unlike the const members, this field and several after it are plain mutable statics.
        /// They are read at run time rather than inlined, and any code may reassign them for the
        /// whole process.
        /// </summary>
        public static string LOOT_BOX_INFO_ENABLED_FIELD = "lootBoxInfoEnabled";

        public static string FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_FIELD = "friendsNotificationsPollingInterval_v2";

        /// <summary>
        /// Default paired by name with the polling-interval field above; its unit is set by
        /// whatever code reads it.
        /// </summary>
        public static int FRIENDS_NOTIFICATIONS_POLLING_INTERVAL_DEFAULT = 30;

        public static string FRIENDS_ENABLED_FIELD = "friendsEnabledField";

        public static bool FRIENDS_ENABLED_DEFAULT = true;

        public static string UPLOAD_CAMP_TO_NAKAMA = "upload_camp_to_nakama_enabled";

        public static string REPORTING_ENABLED = "reporting_enabled";

        /// <summary>
        /// Unlike the string keys around it, this key is an int.
        /// </summary>
        public const int SYNC_DATA_VERSION_KEY = -1;

        public static string UPDATE_OPTIMISATION_ENABLED = "update_optimisation_enabled";

        /// <summary>
        /// The home default of 3600 is six times the event default of 600 below; each is paired by
        /// name with its *_FIELD string.
        /// </summary>
        public const int PROGRESSION_DUPE_DURATION_HOME_DEFAULT = 3600;

        public const string PROGRESSION_DUPE_DURATION_HOME_FIELD = "progressionDupeDurationHome";

        public const int PROGRESSION_DUPE_DURATION_EVENT_DEFAULT = 600;

        public const string PROGRESSION_DUPE_DURATION_EVENT_FIELD = "progressionDupeDurationEvent";

        public static string CRM_SERVER_ATTRIBUTES_ENABLED = "crm_server_attributes_enabled";

        /// <summary>
        /// A separate mutable static that starts false; nothing in this class links it to the
        /// CRM_SERVER_ATTRIBUTES_ENABLED toggle name above.
        /// </summary>
        public static bool crmUseServerAttributes = false;

        /// <summary>
        /// Three int bounds: SLOT's 4 lies between MIN 0 and MAX 5. Whether those bounds are
        /// inclusive is decided by the code that reads them.
        /// </summary>
        public const int RIGGED_VICTORY_MIN = 0;
        public const int RIGGED_VICTORY_MAX = 5;
        public const int RIGGED_VICTORY_SLOT = 4;
        
        /// <summary>
        /// Store-page URIs kept as consts, so changing the app identifier takes effect only in
        /// assemblies rebuilt against this class.
        /// </summary>
        public const string GOOGLE_PLAY_LINK = "market://details?id=com.brataren.veltenor";
        public const string APPLE_STORE_LINK = "itms-apps://itunes.apple.com/app/id1208952944";

        public const string STORE_TYPE__EGG = "egg_shop";
        public const string STORE_TYPE__IAP = "iap";
        public const string STORE_TYPE__BUILD = "build_shop";
        public const string STORE_TYPE__SHOP = "shop";
        public const string STORE_TYPE__PREMIUM_LAND = "premium_land";
        public const string STORE_TYPE__PREMIUM_LAND_2 = "premium_land_2";
        public const string STORE_TYPE__PREMIUM_LAND_2a = "premium_land_2a";
        public const string STORE_TYPE__PREMIUM_LAND_2b = "premium_land_2b";
        public const string STORE_TYPE__PREMIUM_LAND_2c = "premium_land_2c";
        public const string STORE_TYPE__PREMIUM_LAND_3 = "premium_land_3";
        public const string STORE_TYPE__CRM_PREMIUM_LAND_BUNDLE = "crm_premium_land_bundle";
        public const string STORE_TYPE__STARTER_PACK = "starter_pack";
        public const string STORE_TYPE__GACHA = "gacha";
        public const string STORE_TYPE__EVENT_TIMED_OFFER = "event_offer";
        public const string STORE_TYPE__TIMEDBUNDLECHEST = "timedbundlechest";

        /// <summary>
        /// Funnel step names. As consts, a changed value reaches each calling assembly only after
        /// that assembly is rebuilt.
        /// </summary>
        public const string STORE_FUNNEL_EVENT_TYPE__STORE_OPEN = "storeOpen";
        public const string STORE_FUNNEL_EVENT_TYPE__ITEM_CLICKED = "itemClicked";
        public const string STORE_FUNNEL_EVENT_TYPE__CANCEL = "cancel";
        public const string STORE_FUNNEL_EVENT_TYPE__FAIL = "fail";
        public const string STORE_FUNNEL_EVENT_TYPE__SUCCESS = "success";
        public const string STORE_FUNNEL_EVENT_TYPE__RESTORE = "restore";
        public const string STORE_FUNNEL_EVENT_TYPE__ACHIEVE = "achieve";
        public const string STORE_FUNNEL_EVENT_TYPE__STARTER_PACK_CLICKED = "starterPackClicked";

        /// <summary>
        /// Cloud funnel step names. Their values are shorter than the constant names (OPEN_SETTINGS
        /// is "open", GIFT_REWARDED is "claim_gift"), so searching for a value won't find the name.
        /// </summary>
        public const string CLOUD_FUNNEL_EVENT_TYPE__OPEN_SETTINGS = "open";
        public const string CLOUD_FUNNEL_EVENT_TYPE__FB_CONNECT = "connect";
        public const string CLOUD_FUNNEL_EVENT_TYPE__FB_SUCCESS = "fb_success";
        public const string CLOUD_FUNNEL_EVENT_TYPE__FB_FAIL = "fb_fail";

        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_SUCCESS = "cloud_success";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_FAIL = "cloud_fail";
        public const string CLOUD_FUNNEL_EVENT_TYPE__GIFT_REWARDED = "claim_gift";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_LOGOUT = "cloud_logout";
        public const string CLOUD_FUNNEL_EVENT_TYPE__CLOUD_DEACTIVATE = "deactivate";
        
        /// <summary>
        /// The CONFIRM2 and CANCEL2 variants need their own values, because sharing a string with
        /// CONFIRM or CANCEL would merge the two steps in any string comparison.
        /// </summary>
        public const string CLOUD_FUNNEL_EVENT_TYPE__REMOTE_SAVE_FOUND = "save_found";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE = "retrieve_save";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CONFIRM = "retrieve_save_confirm";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CONFIRM2 = "retrieve_save_confirm2";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CANCEL = "retrieve_save_cancel";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SAVE_CANCEL2 = "retrieve_save_cancel2";

        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_SUCCESS = "retrieve_success";
        public const string CLOUD_FUNNEL_EVENT_TYPE__RETRIEVE_REMOTE_FAIL = "retrieve_fail";

        public const string CLOUD_FUNNEL_EVENT_TYPE__KEEP_LOCAL_SAVE = "keep_current";

        public const string CLOUD_FUNNEL_EVENT_TYPE__UPLOAD_LOCAL_TO_REMOTE = "upload_save";
        public const string CLOUD_FUNNEL_EVENT_TYPE__UPLOAD_LOCAL_TO_REMOTE_CONFIRM = "upload_save_confirm";
        public const string CLOUD_FUNNEL_EVENT_TYPE__UPLOAD_LOCAL_TO_REMOTE_CANCEL = "upload_save_cancel";
        public const string CLOUD_FUNNEL_EVENT_TYPE__DONT_UPLOAD_LOCAL_TO_REMOTE = "dont_upload";

        /// <summary>
        /// Screen names that go with the funnel event types above; MAP is the only one without a
        /// "cloud_" prefix.
        /// </summary>
        public const string CLOUD_FUNNEL_SCREEN__MAP = "map";

        public const string CLOUD_FUNNEL_SCREEN__SETTINGS = "cloud_settings";
        public const string CLOUD_FUNNEL_SCREEN__SAVE_FOUND = "cloud_save_found";
        public const string CLOUD_FUNNEL_SCREEN__UPLOAD_CHOICE = "cloud_upload_choice";

        #region Settings

        /// <summary>
        /// Name of the settings context that ContextInitializer opens with BeginContext; three
        /// SETTINGS__KEY__ values are stored in it there.
        /// </summary>
        public const string SETTINGS__CONTEXT_KEY = "mdsettingsctx";

        /// <summary>
        /// Every settings key value starts with "sttg/". ContextInitializer stores
        /// IAP_VERIFICATION_POLICY as an int cast of the enum, not the enum itself, and stores
        /// IAP_ACTIVE_ITEMS_FILTER_ENABLED and REWARDED_VIDEO_ENABLED as bools.
        /// </summary>
        public const string SETTINGS__KEY__IAP_VERIFICATION_POLICY = "sttg/iapvpolicy";
        public const string SETTINGS__KEY__IAP_ACTIVE_ITEMS_FILTER_ENABLED = "sttg/iapitemfilterenabled";
        public const string SETTINGS__KEY__IAP_ACTIVE_ITEMS_LIST = "sttg/iapactiveilist";
        public const string SETTINGS__KEY__STARTER_PACK_ENABLED = "sttg/starterpackenabled";
        public const string SETTINGS__KEY__PREMIUM_LAND_ENABLED = "sttg/premiumlandenabled";
        public const string SETTINGS__KEY__LOCAL_NOTIF_ENABLED = "sttg/localnotifenabled";
        public const string SETTINGS__KEY__REWARDED_VIDEO_ENABLED = "sttg/rewardedenabled";
        public const string SETTINGS__KEY__CHALICE_DATA = "sttg/chalicedata";
        public const string SETTINGS__KEY__ALARM_BONUSES_ENABLED = "sttg/alarmbonusenabled";
        public const string SETTINGS__KEY__RETENTION_CHESTS_ENABLED = "sttg/retentionchestsenabled";
        public const string SETTINGS__KEY__QUEST_ENABLED = "sttg/questenabled";
        public const string SETTINGS__KEY__TIMED_BUNDLES_ENABLED = "sttg/timedchestbundlesenabled";
        public const string SETTINGS__KEY__PREMIUM_TIMED_BUNDLE_CHESTS_STATE = "sttg/premiumtimedbundlecheststate";
        public const string SETTINGS__KEY__CHALLENGE_LEVELS_ENABLED = "sttg/challengelevelsenabled";
        public const string SETTINGS__KEY__PREMIUM_LAND_2_STATE = "sttg/premiumland2state";
        public const string SETTINGS__KEY__PREMIUM_SHOP_2_STATE = "sttg/premiumshop2state";
        public const string SETTINGS__KEY__CHALLENGE_LEVEL_2_VARIANT = "sttg/challengeversion2";
        public const string SETTINGS__KEY__LOCKED_CHEST_MERGE_VARIANT = "sttg/lockedchestmerge";
        public const string SETTINGS__KEY__PURPLE_STAR_DROP_RATE = "sttg/purplestardroprate";
        public const string SETTINGS__KEY__DOWNLOAD_ASSET_BUNDLES = "sttg/downloadassetbundles";
        public const string SETTINGS__KEY__PEPPE_ENABLED = "sttg/peppeenabled";
        public const string SETTINGS__KEY__MANUAL_WAKE_SLEEP_ENABLED = "sttg/manualwakesleepenabled";
        public const string SETTINGS__KEY__REMOTE_TIMED_BUNDLES_ENABLED = "sttg/remotetimedbundlesenabled";
        public const string SETTINGS__KEY__HOME_CAP_VALUE_FIX_EXECUTED = "sttg/homecapvaluefixexecuted";
        public const string SETTINGS__KEY__INITIAL_GEM_AMOUNT = "sttg/initialgemamount";
        public const string SETTINGS__KEY___LOCKED_CHEST_APPEARANCE = "sttg/lockedchestappearance";
        public const string SETTINGS__KEY___LOCKED_CHEST_FREQUENCY = "sttg/lockedchestfrequency";
        public const string SETTINGS__KEY___LOCKED_CHEST_TIER = "sttg/lockedchesttier";
        public const string SETTINGS__KEY___LOCKED_CHEST_COST = "sttg/lockedchestcost";
        
        public const string SETTINGS__KEY___KALA_REFRESH_TIME = "sttg/kalarefreshtime";
        public const string SETTINGS__KEY___EGG_BANK_DATA = "sttg/eggbankenabled";
        public const string SETTINGS__KEY___NEST_DROP_VARIANT = "sttg/nestdropvariant";
        public const string SETTINGS__KEY___SKIP_CAMP_QUEST_VARIANT = "sttg/skipcampquestvariant";

        #endregion

        #region keys

        // persistency bundle status key prefix
        public const string PERSISTENCY_KEY__BUNDLE_STATUS_KEY_PREFIX = "bundlestatus/";

        public const string BUNDLE__STARTER_PACK__ID = "starter_pack_bundle";
        /// <summary>
        /// Same string as STORE_TYPE__STARTER_PACK, so a plain string comparison can't tell these
        /// two apart. The bundle id above differs by its "_bundle" suffix.
        /// </summary>
        public const string BUNDLE__STARTER_PACK__PREMIUM_PACK_ID = "starter_pack";

        public const string BUNDLE__STARTER_PACK_EXPIRED__ID = "starter_pack_expired_bundle";
        
        public const string BUNDLE__STARTER_PACK_GOLDCHEST__ID = "starter_pack_goldchest_bundle";

        /// <summary>
        /// Nine timed-bundle ids numbered 1 to 9. Joined to the bundle status prefix above, the
        /// first would give "bundlestatus/TimedBundleChest_1".
        /// </summary>
        public const string BUNDLE__TIMED_BUNDLE_1__ID = "TimedBundleChest_1";
        public const string BUNDLE__TIMED_BUNDLE_2__ID = "TimedBundleChest_2";
        public const string BUNDLE__TIMED_BUNDLE_3__ID = "TimedBundleChest_3";
        public const string BUNDLE__TIMED_BUNDLE_4__ID = "TimedBundleChest_4";
        public const string BUNDLE__TIMED_BUNDLE_5__ID = "TimedBundleChest_5";
        public const string BUNDLE__TIMED_BUNDLE_6__ID = "TimedBundleChest_6";
        public const string BUNDLE__TIMED_BUNDLE_7__ID = "TimedBundleChest_7";
        public const string BUNDLE__TIMED_BUNDLE_8__ID = "TimedBundleChest_8";
        public const string BUNDLE__TIMED_BUNDLE_9__ID = "TimedBundleChest_9";

        public const string BUNDLE__TIMED_REMOTE_TEST_ID = "remotetimedbundle_test";

        public const string BUNDLE__PREMIUM_BUNDLE_TEST__ID = "PremiumBundleTest_1";

        /// <summary>
        /// Baby-dragon pack ids. The toggles near the top and the *_SHOWN keys in the AB Test
        /// region exist for packs 2 and 3 only.
        /// </summary>
        public const string BUNDLE__BABY_DRAGON_PACK = "baby_dragons_1";
        public const string BUNDLE__BABY_DRAGON_PACK_2 = "baby_dragons_2";
        public const string BUNDLE__BABY_DRAGON_PACK_3 = "baby_dragons_3";

        public const string PERSISTENCY_KEY__TIMER_MANAGER_DATA = "md__timermanager";

        #endregion

        #region AB Test

        /// <summary>
        /// Persisted count key paired by name with EXPIRED_STARTER_PACK_MAX_COUNT, which is 4. This
        /// region also holds persistence and "shown" keys, not only A/B test keys.
        /// </summary>
        public const string PERSISTENCY_KEY__EXPIRED_STARTER_PACK_COUNT = "persistency_key__expired_starter_pack_count";
        public const int EXPIRED_STARTER_PACK_MAX_COUNT = 4;
        public const string BABY_DRAGON_PACK_2_SHOWN = "did_present_baby_dragon_bundle_2";
        public const string BABY_DRAGON_PACK_3_SHOWN = "did_present_baby_dragon_bundle_3";

        /// <summary>
        /// A/B test keys use snake_case with no prefix, unlike the "sttg/" settings keys. Many have
        /// a SETTINGS__KEY__ counterpart by name, but no code here maps one to the other.
        /// </summary>
        public const string AB_TEST_KEY__STARTER_PACK_ENABLED = "sp_enabled";
        public const string AB_TEST_KEY__PREMIUM_LAND_ENABLED = "pl_enabled";
        public const string AB_TEST_KEY__LOCAL_NOTIF_ENABLED = "ln_enabled";
        public const string AB_TEST_KEY__REWARDED_VIDEO_ENABLED = "rv_enabled";
        public const string AB_TEST_KEY__CHALICE_DATA = "chalice_data";
        public const string AB_TEST_KEY__ALARM_BONUSES_ENABLED = "abonus_enabled";
        public const string AB_TEST_KEY__RETENTION_CHESTS_ENABLED = "retention_chests_enabled";
        public const string AB_TEST_KEY__QUEST_ENABLED = "dq_enabled";
        public const string AB_TEST_KEY__TIMED_BUNDLES_ENABLED = "timed_bundle_chests_enabled";
        public const string AB_TEST_KEY__PREMIUM_TIMED_BUNDLE_CHESTS_STATE = "premium_timed_bundle_chests_state";
        public const string AB_TEST_KEY__CHALLENGE_LEVELS_ENABLED = "challenge_levels_enabled";
        public const string AB_TEST_KEY__CHALLENGE_LEVELS_OPTIONAL = "challenge_levels_optional";
        public const string AB_TEST_KEY__PREMIUM_LAND_2_STATE = "premium_land_2_state";
        public const string AB_TEST_KEY__PREMIUM_SHOP_2_STATE = "premium_shop_2_state";
        public const string AB_TEST_KEY__CHALLENGE_VERSION_2 = "challenge_version_2";
            
        public const string AB_TEST_KEY__LOCKED_CHEST_MERGE_VARIANT = "local_chest_merge_variant";
        public const string AB_TEST_KEY__PURPLE_STAR_DROP_RATE = "purple_star_drop_rate";
        public const string AB_TEST_KEY__PEPPE_ENABLED = "peppe_enabled";
        public const string AB_TEST_KEY__DRAGON_SLEEP_MANUAL_CONTROL_ENABLED = "dragon_sleep_manual_control_enabled";
        public const string AB_TEST_KEY__REMOTE_TIMED_BUNDLES_ENABLED = "remote_bundles_enabled";
        public const string AB_TEST_KEY__DOWNLOAD_ASSET_BUNDLES = "download_asset_bundles";

        public const string AB_TEST_KEY__LOCKED_CHEST_APPEARANCE = "locked_chest_appearance";
        public const string AB_TEST_KEY__LOCKED_CHEST_FREQUENCY = "locked_chest_frequency";
        public const string AB_TEST_KEY__LOCKED_CHEST_TIER = "locked_chest_tier";
        public const string AB_TEST_KEY__LOCKED_CHEST_COST = "locked_chest_cost";

        public const string AB_TEST_KEY__NEST_DROP_VARIANT = "nest_drop_variant";
        public const string AB_TEST_KEY__SKIP_CAMP_QUEST_VARIANT = "skip_camp_quest_variant";
        public const string AB_TEST_KEY__KALA_REFRESH_TIME = "kala_refresh_time";
        public const string AB_TEST_KEY__INITIAL_GEM_AMOUNT = "initial_gem_amount";
        public const string AB_TEST_KEY__EGG_BANK = "egg_bank";

        #endregion

        #region Tags

        public const string TAG_FIELD_DEFAULT = "default";

        public const string IAP_AB_TEST_DATA_KEY = "iap_tags";

        #endregion
    }
}
