/// <summary>
/// Key names shared by the A/B test service, the Context and the settings store.
/// </summary>
public static class GGConstants
{
	public const string CTX_SETTINGS = "settings";

	public const string AB_TEST_KEY_CHALICE = "chalice";
	public const string AB_TEST_KEY_CHALLENGE_LEVELS_ENABLED = "challenge_levels_enabled";
	public const string AB_TEST_KEY_CHALLENGE_LEVELS_OPTIONAL = "challenge_levels_optional";
	public const string AB_TEST_KEY_CHALLENGE_VERSION = "challenge_version";
	public const string AB_TEST_KEY_DOWNLOAD_ASSET_BUNDLES = "download_asset_bundles";
	public const string AB_TEST_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED = "dragon_sleep_manual_control_enabled";
	public const string AB_TEST_KEY_EGG_BANK = "egg_bank";
	public const string AB_TEST_KEY_INITIAL_GEM_AMOUNT = "initial_gem_amount";
	public const string AB_TEST_KEY_KALA_REFRESH_TIME = "kala_refresh_time";
	public const string AB_TEST_KEY_LOCAL_CHEST_MERGE = "local_chest_merge";
	public const string AB_TEST_KEY_LOCAL_NOTIFICATION_ENABLED = "local_notification_enabled";
	public const string AB_TEST_KEY_LOCKED_CHEST_APPEARANCE = "locked_chest_appearance";
	public const string AB_TEST_KEY_LOCKED_CHEST_COST = "locked_chest_cost";
	public const string AB_TEST_KEY_LOCKED_CHEST_FREQUENCY = "locked_chest_frequency";
	public const string AB_TEST_KEY_LOCKED_CHEST_TIER = "locked_chest_tier";
	public const string AB_TEST_KEY_LOCK_BONUS_ENABLED = "lock_bonus_enabled";
	public const string AB_TEST_KEY_NEST_DROP = "nest_drop";
	public const string AB_TEST_KEY_PEPPE_ENABLED = "peppe_enabled";
	public const string AB_TEST_KEY_PREMIUM_LAND = "premium_land";
	public const string AB_TEST_KEY_PREMIUM_LAND_ENABLED = "premium_land_enabled";
	public const string AB_TEST_KEY_PREMIUM_SHOP = "premium_shop";
	public const string AB_TEST_KEY_PREMIUM_TIMED_CHEST_BUNDLES = "premium_timed_chest_bundles";
	public const string AB_TEST_KEY_PURPLE_STAR_DROP_RATE = "purple_star_drop_rate";
	public const string AB_TEST_KEY_QUEST_ENABLED = "quest_enabled";
	public const string AB_TEST_KEY_REMOTE_BUNDLES_ENABLED = "remote_bundles_enabled";
	public const string AB_TEST_KEY_RETENTION_CHESTS_ENABLED = "retention_chests_enabled";
	public const string AB_TEST_KEY_REWARD_VIDEO_ENABLED = "reward_video_enabled";
	public const string AB_TEST_KEY_SKIP_CAMP_QUEST = "skip_camp_quest";
	public const string AB_TEST_KEY_STARTER_PACK_ENABLED = "starter_pack_enabled";
	public const string AB_TEST_KEY_TIMED_CHEST_BUNDLES_ENABLED = "timed_chest_bundles_enabled";

	public const string SETTINGS_KEY_CHALICE_DATA = "settings_chalice_data";
	public const string SETTINGS_KEY_CHALLENGE_LEVELS_ENABLED = "settings_challenge_levels_enabled";
	public const string SETTINGS_KEY_CHALLENGE_VERSION_2 = "settings_challenge_version_2";
	public const string SETTINGS_KEY_DOWNLOAD_ASSET_BUNDLES = "settings_download_asset_bundles";
	public const string SETTINGS_KEY_DRAGON_SLEEP_MANUAL_CONTROL_ENABLED = "settings_dragon_sleep_manual_control_enabled";
	public const string SETTINGS_KEY_EGG_BANK_ENABLED = "settings_egg_bank_enabled";
	public const string SETTINGS_KEY_INITIAL_GEM_AMOUNT = "settings_initial_gem_amount";
	public const string SETTINGS_KEY_KALA_REFRESH_TIME = "settings_kala_refresh_time";
	public const string SETTINGS_KEY_LOCAL_CHEST_MERGE_VARIANT = "settings_local_chest_merge_variant";
	public const string SETTINGS_KEY_LOCAL_NOTIFICATION_ENABLED = "settings_local_notification_enabled";
	public const string SETTINGS_KEY_LOCKED_CHEST_APPEARANCE = "settings_locked_chest_appearance";
	public const string SETTINGS_KEY_LOCKED_CHEST_COST = "settings_locked_chest_cost";
	public const string SETTINGS_KEY_LOCKED_CHEST_FREQUENCY = "settings_locked_chest_frequency";
	public const string SETTINGS_KEY_LOCKED_CHEST_TIER = "settings_locked_chest_tier";
	public const string SETTINGS_KEY_LOCK_BONUS_ENABLED = "settings_lock_bonus_enabled";
	public const string SETTINGS_KEY_NEST_DROP_VARIANT = "settings_nest_drop_variant";
	public const string SETTINGS_KEY_PEPPE_ENABLED = "settings_peppe_enabled";
	public const string SETTINGS_KEY_PREMIUM_LAND_2 = "settings_premium_land_2";
	public const string SETTINGS_KEY_PREMIUM_LAND_ENABLED = "settings_premium_land_enabled";
	public const string SETTINGS_KEY_PREMIUM_SHOP_2 = "settings_premium_shop_2";
	public const string SETTINGS_KEY_PREMIUM_TIMED_CHEST_BUNDLES = "settings_premium_timed_chest_bundles";
	public const string SETTINGS_KEY_PURPLE_STAR_DROP_RATE = "settings_purple_star_drop_rate";
	public const string SETTINGS_KEY_QUEST_ENABLED = "settings_quest_enabled";
	public const string SETTINGS_KEY_RETENTION_CHESTS_ENABLED = "settings_retention_chests_enabled";
	public const string SETTINGS_KEY_REWARD_VIDEO_ENABLED = "settings_reward_video_enabled";
	public const string SETTINGS_KEY_SKIP_CAMP_QUEST = "settings_skip_camp_quest";
	public const string SETTINGS_KEY_STARTER_PACK_ENABLED = "settings_starter_pack_enabled";
	public const string SETTINGS_KEY_TIMED_CHEST_BUNDLES_ENABLED = "settings_timed_chest_bundles_enabled";
}
