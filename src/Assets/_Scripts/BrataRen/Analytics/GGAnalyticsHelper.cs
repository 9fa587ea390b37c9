/*
 * Builds the game's analytics events and hands them to LorraVex.GetAnalytics(). Most public Send
 * methods create a fresh string-to-string dictionary with their own keys. They then append shared
 * blocks through addCommonFields, addItemFields, addPackFields or addStaminaFields, and call
 * TrackEvent with one of the event-name constants. Every helper inserts with Dictionary.Add, so a
 * map must not already hold a key a helper writes, and each helper can run at most once on the
 * same map. The revenue methods instead turn a purchased store product and its receipt into a
 * TrackRevenue call or a serialized server event string. Game values such as currencies, stars and
 * stamina are read at the moment an event is sent.
 */
using BrataRen.Framework.GGAnalytics.SDK;

namespace BrataRen.MergeDragons
{
  // Static class to simplify the tracking process
  public static class GGAnalyticsHelper
  {
    #region Constants

    // Event name constants
    private const string EVENT_NAME__CAMP_QUEST = "camp_quest";
    /// <summary>
    /// Event-name constants are the first argument to TrackEvent, and the key constants further
    /// down become the dictionary keys sent with them. Editing any of these strings changes what is
    /// reported, not how the game behaves.
    /// </summary>
    private const string EVENT_NAME__CHEST = "chest";
    private const string EVENT_NAME__ROYAL_EGG_BANK = "royal_egg_bank";
    private const string EVENT_NAME__DESTROY = "destroy";
    private const string EVENT_NAME__DISCOVER = "discover";
    private const string EVENT_NAME__ECON_EARN = "econ_earn";
    private const string EVENT_NAME__ECON_SPEND = "econ_spend";
    private const string EVENT_NAME__END_GAME = "endgame";
    private const string EVENT_NAME__ID_MAPPING = "id_mapping";
    private const string EVENT_NAME__LEVEL_REWARD = "level_reward";
    private const string EVENT_NAME__MERGE = "merge";
    private const string EVENT_NAME__START = "start";
    private const string EVENT_NAME__CLOUD_FUNNEL = "fb_cloud_funnel";
    private const string EVENT_NAME__STORE_FUNNEL = "store_funnel";
    private const string EVENT_NAME__TUTORIAL_FUNNEL = "tutorial_funnel";
    private const string EVENT_NAME__UI = "ui";
    private const string EVENT_NAME__USE = "use";
    private const string EVENT_NAME__TIMEDOUT_REVENUE = "timedout_revenue";
    private const string EVENT_NAME__FACEBOOK_PROFILE = "fb_profile";
    private const string EVENT_NAME__REWARDED_FUNNEL = "rewarded_funnel";
    private const string EVENT_NAME__CLOUD_MIGRATE = "cloud_migrate";
    private const string EVENT_NAME__ALARM_FUNNEL = "alarm_funnel";
    private const string EVENT_NAME__EVENT_REWARD = "event_reward";
    private const string EVENT_NAME__EVENT_FUNNEL = "event_funnel";
    private const string EVENT_NAME__REWARD_CHESTS = "reward_chests";
    private const string EVENT_NAME__DAILY_QUEST = "daily_quest";
    private const string EVENT_NAME__EVENT_QUEST = "event_quest";
    private const string EVENT_NAME__LOAD_FAILED = "load_failed";
    private const string EVENT_NAME__OFFERS = "offers";
    private const string EVENT_NAME__CHALLENGE_FUNNEL = "challenge_funnel";
    private const string EVENT_NAME__PROGRESSION_DUPE_FUNNEL = "progression_dupe_funnel";
    private const string EVENT_NAME__EVENT_OVER_POPUP = "event_over_popup";
    private const string EVENT_NAME__EVENT_DOUBLE_POPUP = "event_double_popup";
    private const string EVENT_NAME__EVENT_NICKNAME = "nickname";
    private const string EVENT_NAME__PROFILE = "profile";
    private const string EVENT_NAME__FRIENDS = "friends";
    private const string EVENT_NAME__FRIENDS_INVITE = "friends_invite";
    private const string EVENT_NAME__FIRST_STEPS = "first_steps";
    private const string EVENT_NAME__DISABLE_PURCHASE_STATE = "disable_purchase_state";
    private const string EVENT_NAME__DRAGON_BOOK = "dragon_book";
    private const string EVENT_NAME__EVENT_SCORE = "modular_event_score";
    private const string EVENT_NAME__OFAC = "ofac_iap_status";
    private const string EVENT_NAME__LINK_ID = "link_id";
    private const string EVENT_NAME__LOAD = "load";
    private const string EVENT_NAME__ASSET_BUNDLE_DOWNLOAD = "asset_bundle_download";
    /// <summary>
    /// These three keys belong to the asset bundle event and sit among the event names.
    /// SendAssetBundleEvent writes success as lowercase "true" or "false", while most other bool
    /// fields in this class use bool.ToString, which gives "True" or "False".
    /// </summary>
    private const string EVENT_DATA_KEY__BUNDLE_ID = "bundle_id";
    private const string EVENT_DATA_KEY__SOURCE = "source";
    private const string EVENT_DATA_KEY__SUCCESS = "success";
    private const string EVENT_NAME__SCORE_ATTACK_ENDGAME = "score_attack_endgame";
    private const string EVENT_NAME__SCORE_ATTACK_OBJECT = "score_attack_object";
    private const string EVENT_NAME__SHOWCASE = "showcase";
    private const string EVENT_DATA_KEY__REWARDED_TYPE = "rewarded_type";
    private const string EVENT_DATA_KEY__LINKED_ID = "linked_id";

    // Event data keys
    private const string EVENT_DATA_KEY__NAME = "name";
    /// <summary>
    /// The friend and invite keys are filled by SendFriendInviteEvent and SendFriendsEvent.
    /// invited_user_fb_id holds all invited ids joined into one string, not one key per id.
    /// </summary>
    private const string EVENT_DATA_KEY__FB_ID = "invited_user_fb_id";
    private const string EVENT_DATA_KEY__SERVO_ID = "servogram_id";
    private const string EVENT_DATA_KEY__FRIEND_TYPE = "add_friend_type";
    private const string EVENT_DATA_KEY__USER_ID = "user_id";
    private const string EVENT_DATA_KEY__SESSION_INDEX = "s_index";
    private const string EVENT_DATA_KEY__SESSION_TIME = "s_time";
    private const string EVENT_DATA_KEY__APP_VERSION = "app_version";
    /// <summary>
    /// d_power, q_stars and total_stars are written by addCommonFields on every event that receives
    /// the common block. They come from DrawnObject, Monster and LevelDataManager respectively.
    /// </summary>
    private const string EVENT_DATA_KEY__DRAGON_POWER = "d_power";
    private const string EVENT_DATA_KEY__QUEST_STARS = "q_stars";
    private const string EVENT_DATA_KEY__TOTAL_STARS = "total_stars";
    /// <summary>
    /// addCommonFields fills this key with DateTime.UtcNow.Ticks, a count of 100-nanosecond ticks
    /// of the current UTC time, written as a long integer string.
    /// </summary>
    private const string EVENT_DATA_KEY__TIMESTAMP = "ms_timestamp";
    private const string EVENT_DATA_KEY__FPS = "fps";
    /// <summary>
    /// addCommonFields fills these four keys from the currency store. gem_amount comes from
    /// Premium, gold_amount from Emblems, stone_amount from Stone and chalice_amount from Energy.
    /// </summary>
    private const string EVENT_DATA_KEY__GEM_AMOUNT = "gem_amount";
    private const string EVENT_DATA_KEY__GOLD_AMOUNT = "gold_amount";
    private const string EVENT_DATA_KEY__STONE_AMOUNT = "stone_amount";
    private const string EVENT_DATA_KEY__CHALICE_AMOUNT = "chalice_amount";
    private const string EVENT_DATA_KEY__CONNECTION_TYPE = "connection_type";
    private const string EVENT_DATA_KEY__PREFIX_LEVEL = "level_";

    /// <summary>
    /// Both variant keys are read from GGEventManager.GetVariantInfo inside addCommonFields, so
    /// they travel with every event that receives the common block.
    /// </summary>
    private const string EVENT_DATA_KEY__EOS_EVENT_MAIN_VARIANT = "eos_event_main_var";
    private const string EVENT_DATA_KEY__EOS_EVENT_DATA_VARIANT = "eos_event_data_var";

    private const string EVENT_DATA_KEY__ALL_HEALED = "allHealed";
    private const string EVENT_DATA_KEY__ADID = "adid";
    private const string EVENT_DATA_KEY__AMOUNT = "amount";
    private const string EVENT_DATA_KEY__COIN = "coin";
    private const string EVENT_DATA_KEY__COIN_EARNED = "coin_earned";
    private const string EVENT_DATA_KEY__COMBO = "combo";
    private const string EVENT_DATA_KEY__COMBO_COUNT = "combo_count";
    private const string EVENT_DATA_KEY__COUNT = "count";
    private const string EVENT_DATA_KEY__CURRENCY = "currency";
    private const string EVENT_DATA_KEY__DURATION = "duration";
    private const string EVENT_DATA_KEY__GAME_INDEX = "game_index";
    private const string EVENT_DATA_KEY__GEM = "gem";
    private const string EVENT_DATA_KEY__GEM_EARNED = "gem_earned";
    private const string EVENT_DATA_KEY__IDFA = "idfa";
    private const string EVENT_DATA_KEY__ITEM = "item";
    /// <summary>
    /// item, item_level, item_fid, item_iid, item_id and item_co are written together by
    /// addItemFields. addPackFields writes only the first four, and two econ-spend methods set all
    /// six by hand.
    /// </summary>
    private const string EVENT_DATA_KEY__ITEM_INSTANCE_ID = "item_iid";
    private const string EVENT_DATA_KEY__ITEM_FAMILY_ID = "item_fid";
    private const string EVENT_DATA_KEY__ITEM_ID = "item_id";
    private const string EVENT_DATA_KEY__CHAIN_ORDER = "item_co";
    private const string EVENT_DATA_KEY__ITEM_LEVEL = "item_level";
    private const string EVENT_DATA_KEY__LEVEL = "level";
    private const string EVENT_DATA_KEY__LEVEL_INDEX = "level_index";
    private const string EVENT_DATA_KEY__LH_BOOST = "lh_boost";
    private const string EVENT_DATA_KEY__LH_END = "lh_end";
    private const string EVENT_DATA_KEY__LH_HEALED = "lh_healed";
    private const string EVENT_DATA_KEY__LH_HEART = "lh_heart";
    private const string EVENT_DATA_KEY__LH_MERGE = "lh_merge";
    private const string EVENT_DATA_KEY__MERGE_COUNT = "merge_count";
    private const string EVENT_DATA_KEY__MOVES_COUNT = "moves_count";
    private const string EVENT_DATA_KEY__ORDER_COUNT = "order_count";
    private const string EVENT_DATA_KEY__PRICE = "price";
    private const string EVENT_DATA_KEY__QUEST_1 = "quest_1";
    private const string EVENT_DATA_KEY__QUEST_2 = "quest_2";
    private const string EVENT_DATA_KEY__QUEST_3 = "quest_3";
    private const string EVENT_DATA_KEY__QUEST_ID = "quest_id";
    private const string EVENT_DATA_KEY__SCORE = "score";
    private const string EVENT_DATA_KEY__SCREEN = "screen";
    private const string EVENT_DATA_KEY__DETAILS = "details";
    private const string EVENT_DATA_KEY__SECRET = "secret";
    private const string EVENT_DATA_KEY__STEP = "step";
    private const string EVENT_DATA_KEY__TIME_DELTA = "timeDelta";
    private const string EVENT_DATA_KEY__PAYLOAD = "payload";
    private const string EVENT_DATA_KEY__STONE = "stone";
    private const string EVENT_DATA_KEY__STORE_TYPE = "store_type";
    private const string EVENT_DATA_KEY__STONE_EARNED = "stone_earned";
    private const string EVENT_DATA_KEY__TAKEN = "taken";
    /// <summary>
    /// type is the most widely shared key. Level start and end states, econ earn and spend kinds,
    /// UI button names, friend actions and several funnel types are all sent under it, and
    /// EVENT_DATA_KEY__LANGUAGE_TYPE holds the same string.
    /// </summary>
    private const string EVENT_DATA_KEY__TYPE = "type";
    private const string EVENT_DATA_KEY__FACEBOOK_PROFILE = "fb_profile";
    private const string EVENT_DATA_KEY__EVENT_NAME = "event_name";
    private const string EVENT_DATA_KEY__TIER_ID = "tier_id";
    private const string EVENT_DATA_KEY__CHEST_TYPE = "chest_type";
    private const string EVENT_DATA_KEY__CHEST_ID = "chest_id";
    private const string EVENT_DATA_KEY__CHEST_ROOM_SLOT = "chest_slot";
    private const string EVENT_DATA_KEY__CHEST_COOLDOWN = "chest_cooldown";
    private const string EVENT_DATA_KEY__OFFER_TYPE = "offer_type";
    private const string EVENT_DATA_KEY__FRACTION_OF_TIER_COMPLETE = "fraction_of_tier_complete";
    private const string EVENT_DATA_KEY__SPIN_NUMBER = "spin_number";
    private const string EVENT_DATA_KEY__OBJECT_1 = "object_1";
    private const string EVENT_DATA_KEY__OBJECT_2 = "object_2";
    private const string EVENT_DATA_KEY__OBJECT_3 = "object_3";
    private const string EVENT_DATA_KEY__TOTAL_OBJECTS = "total_objects";
    private const string EVENT_DATA_KEY__NICKNAME = "nickname";
    private const string EVENT_DATA_KEY__REDEEMED_CODE = "redeemed_code";
    private const string EVENT_DATA_KEY__REDEEMED_GIFT_ID = "redeemed_gift_id";
    private const string EVENT_NAME__WAKE_DRAGONS = "wake_dragons";
    private const string EVENT_DATA_KEY__SHOVELS_USED = "shovels_used";
    private const string EVENT_DATA_KEY__BOMBS_USED = "bombs_used";
    private const string EVENT_DATA_KEY__SWAPPERS_USED = "swappers_used";
    private const string EVENT_DATA_KEY__TUTORIAL_ID = "tutorial_id";
    private const string EVENT_DATA_KEY__STEP_NUMBER = "step_number";
    private const string EVENT_DATA_KEY__SHOWCASE_ITEM = "showcase_item";

    // Event data values
    private const string EVENT_DATA_VALUE__BUILD_SHOP = "build_shop";
    private const string EVENT_DATA_VALUE__BUY_ENERGY = "buy_energy";
    private const string EVENT_DATA_VALUE__BUY_COIN = "buy_coin";
    private const string EVENT_DATA_VALUE__BUY_ITEM = "buy_item";
    private const string EVENT_DATA_VALUE__BUY_ITEM_KALA = "buy_item_kala";
    private const string EVENT_DATA_VALUE__BUY_STONE = "buy_stone";
    private const string EVENT_DATA_VALUE__CAMP = "camp";
    private const string EVENT_DATA_VALUE__CANCEL = "cancel";
    private const string EVENT_DATA_VALUE__COIN = "coin";
    private const string EVENT_DATA_VALUE__COLLECT = "collect";
    private const string EVENT_DATA_VALUE__DAILY = "daily";
    private const string EVENT_DATA_VALUE__EGG_SHOP = "egg_shop";
    private const string EVENT_DATA_VALUE__ENERGY = "energy";
    private const string EVENT_DATA_VALUE__FAIL = "fail";
    private const string EVENT_DATA_VALUE__GEM = "gem";
    private const string EVENT_DATA_VALUE__IAP = "iap";
    private const string EVENT_DATA_VALUE__ITEM_CLICKED = "itemClicked";
    private const string EVENT_DATA_VALUE__LEAVE = "leave";
    private const string EVENT_DATA_VALUE__LEVEL_REWARD = "level_reward";
    private const string EVENT_DATA_VALUE__LOSE = "lose";
    /// <summary>
    /// SendStartLevelEvent chooses midg or newg for non-home levels depending on its new-game flag.
    /// Home levels get camp instead.
    /// </summary>
    private const string EVENT_DATA_VALUE__MID_GAME = "midg";
    private const string EVENT_DATA_VALUE__NEW_GAME = "newg";
    private const string EVENT_DATA_VALUE__PLAY_LEVEL = "play_level";
    private const string EVENT_DATA_VALUE__BUY_GACHA = "buy_gacha";
    private const string EVENT_DATA_VALUE__RESTART = "restart";
    private const string EVENT_DATA_VALUE__SELL = "sell";
    private const string EVENT_DATA_VALUE__SHOP = "shop";
    private const string EVENT_DATA_VALUE__SPEEDUP = "speedup";
    private const string EVENT_DATA_VALUE__STONE = "stone";
    private const string EVENT_DATA_VALUE__STORE_OPEN = "storeOpen";
    private const string EVENT_DATA_VALUE__SUCCESS = "success";
    private const string EVENT_DATA_VALUE__TIME_PASS = "time_pass";
    private const string EVENT_DATA_VALUE__REDEEMED_CODE = "redeemed_code";
    private const string EVENT_DATA_VALUE__REWARDED = "rewarded";
    private const string EVENT_DATA_VALUE__UNLOCK = "unlock";
    private const string EVENT_DATA_VALUE__WAKE_UP = "wake_up";
    private const string EVENT_DATA_VALUE__SKIP_GOAL = "skip_goal";

    // Event data values - Screen
    private const string EVENT_DATA_VALUE__SCREEN_IN_GAME = "in_game";
    private const string EVENT_DATA_VALUE__SCREEN_IN_CAMP = "in_camp";
    private const string EVENT_DATA_VALUE__SCREEN_WORLD_MAP = "map";
    private const string EVENT_DATA_VALUE__SCREEN_APP_LOADER = "app_loader";
    private const string EVENT_DATA_VALUE__SCREEN_GAME_LOADER = "game_loader";
    private const string EVENT_DATA_VALUE__SCREEN_SCENE_SWITCH = "scene_switch";

    // Event data values - Revenue
    private const string EVENT_DATA_VALUE__BUY_TIME = "buy_time";
    private const string EVENT_DATA_VALUE__DOUBLE_REWARD = "double_reward";
    private const string EVENT_DATA_VALUE__DUPLICATE = "duplicate";

    /// <summary>
    /// The public value constants from here on can be passed in from outside as step, type or state
    /// arguments. Several groups reuse the same strings, such as visible, click, cancel and
    /// success, so only the event name tells apart which funnel a step belongs to.
    /// </summary>
    public const string EVENT_DATA_VALUE__REWARDED_TYPE_WAKE_UP = "wake_up";
    public const string EVENT_DATA_VALUE__REWARDED_TYPE_CHALICE = "chalice";

    public const string EVENT_DATA_VALUE__REWARDED_STEP_VISIBLE = "visible";
    public const string EVENT_DATA_VALUE__REWARDED_STEP_CLICK = "click";
    public const string EVENT_DATA_VALUE__REWARDED_STEP_CONFIRM = "confirm";
    public const string EVENT_DATA_VALUE__REWARDED_STEP_CANCEL = "cancel";
    public const string EVENT_DATA_VALUE__REWARDED_STEP_SUCCESS = "success";

    // Start EVENT
    public const string EVENT_DATA_VALUE__LIVE_EVENT_VISIBLE = "visible";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_CLICK = "click";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_PRE_EVENT = "pre_event";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_CONFIRM_SUCCESS = "confirm_okay";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_CONFIRM_CANCEL = "confirm_cancel";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_OFFLINE = "offline";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_SUCCESS = "success";
    public const string EVENT_DATA_VALUE__LIVE_EVENT_OVER = "over";
    
    //Start Reward Chests Event
    public const string EVENT_DATA_VALUE__REWARD_CHEST_LOYALTY = "loyalty";
    public const string EVENT_DATA_VALUE__REWARD_CHEST_VICTORY = "victory";
    public const string EVENT_DATA_VALUE__REWARD_CHEST_RECEIVED = "received";
    public const string EVENT_DATA_VALUE__REWARD_CHEST_UNLOCK_STARTED = "unlock_started";
    public const string EVENT_DATA_VALUE__REWARD_CHEST_UNLOCK_SKIPPED = "unlock_skipped";
    public const string EVENT_DATA_VALUE__REWARD_CHEST_PURCHASED = "purchased";
    public const string EVENT_DATA_VALUE__REWARD_CHEST_COLLECTED = "collected";

    //Start Offers Event
    public const string EVENT_DATA_VALUE__TIMED_OFFER_TYPE_STARTER_PACK = "starter_pack";
    public const string EVENT_DATA_VALUE__TIMED_OFFER_TYPE_TIMED_BUNDLE = "timed_bundle";

    public const string EVENT_DATA_VALUE__TIMED_OFFER_VISIBLE = "visible";
    public const string EVENT_DATA_VALUE__TIMED_OFFER_CLICK = "click";
    public const string EVENT_DATA_VALUE__TIMED_OFFER_PURCHASE_SUCCESS = "purchase_success";
    public const string EVENT_DATA_VALUE__TIMED_OFFER_EXPIRED = "expired";
    public const string EVENT_DATA_VALUE__TIMED_OFFER_PURCHASE_FAIL = "purchase_fail";
    // End Offers Event

    private const string EVENT_DATA_KEY__STAMINA_TOTAL = "stamina_total";
    private const string EVENT_DATA_KEY__STAMINA_LEFT = "stamina_left";

    /// <summary>
    /// challenge and optional appear on the start, end-level and challenge-funnel events. cooldown
    /// is written by SendProgressionDupeEvent and SendChallengeFunnelEvent.
    /// </summary>
    private const string EVENT_DATA_KEY__CHALLENGE = "challenge";
    private const string EVENT_DATA_KEY__COOLDOWN = "cooldown";
    private const string EVENT_DATA_KEY__OPTIONAL = "optional";


    /// <summary>
    /// The three dead-land keys are sent only by SendEndLevelEvent, each from an int parameter.
    /// </summary>
    private const string EVENT_DATA_KEY__TOTAL_DEAD_TILES = "total_dead_tiles";
    private const string EVENT_DATA_KEY__TOTAL_SUPER_DEADLAND_LEFT = "total_super_deadland_left";
    private const string EVENT_DATA_KEY__TOTAL_UNHEALED_AREA = "total_unhealed_area";

    /// <summary>
    /// The challenge funnel step values fit the step key of SendChallengeFunnelEvent, alongside its
    /// level, cooldown and optional flag.
    /// </summary>
    public const string EVENT_DATA_VALUE__CHALLENGE_FUNNEL_START = "start";
    public const string EVENT_DATA_VALUE__CHALLENGE_FUNNEL_ADD_TIME = "add_time";
    public const string EVENT_DATA_VALUE__CHALLENGE_FUNNEL_STUCK = "stuck";
    public const string EVENT_DATA_VALUE__CHALLENGE_FUNNEL_VICTORY = "victory";

    public const string EVENT_DATA_VALUE__PROGRESSION_DUPE_FUNNEL_VISIBLE = "visible";
    public const string EVENT_DATA_VALUE__PROGRESSION_DUPE_FUNNEL_CLICK = "click";
    public const string EVENT_DATA_VALUE__PROGRESSION_DUPE_FUNNEL_PURCHASE = "purchase";
    public const string EVENT_DATA_VALUE__PROGRESSION_DUPE_FUNNEL_EXPIRE = "expire";

    /// <summary>
    /// spin and respin are also what SendEconSpendEvent reports for the SPIN and RESPIN spend
    /// types, and final_item is reported for EVENT_FINAL_ITEM.
    /// </summary>
    public const string EVENT_DATA_VALUE__EVENT_DOUBLE_SPIN = "spin";
    public const string EVENT_DATA_VALUE__EVENT_DOUBLE_RESPIN = "respin";
    public const string EVENT_DATA_VALUE__EVENT_DOUBLE_REJECT = "reject";
    public const string EVENT_DATA_VALUE__EVENT_DOUBLE_COLLECT = "collect";
    public const string EVENT_DATA_VALUE__EVENT_FINAL_ITEM = "final_item";

    /// <summary>
    /// SendEconSpendEvent reports BUY_HEART as buy_heart, PLAY_SCORE_ATTACK as score_attack and
    /// BOOSTER_PURCHASE as booster, using these constants.
    /// </summary>
    public const string EVENT_DATA_VALUE__HEART = "buy_heart";

    public const string EVENT_DATA_VALUE__SCORE_ATTACK = "score_attack";

    public const string EVENT_DATA_VALUE__BOOSTER = "booster";

    //Offering Type Identifiers
    public const string EVENT_DATA_VALUE__STANDARD_SPINNER = "standard_spinner";
    public const string EVENT_DATA_VALUE__STANDARD_PREMIUM = "premium_spinner";

    //Share Types
    public const string EVENT_DATA_VALUE__FACEBOOK = "facebook";
    public const string EVENT_DATA_VALUE__NATIVE_MESSAGE = "native_message";

    //Friends Event Types
    public const string EVENT_DATA_VALUE__VISIT = "visit";
    public const string EVENT_DATA_VALUE__HIDE_FRIEND = "hide_friend";
    public const string EVENT_DATA_VALUE__SHOW_FRIEND = "show_friend";
    public const string EVENT_DATA_VALUE__BLOCK_FRIEND = "block_friend";
    public const string EVENT_DATA_VALUE__UNBLOCK_FRIEND = "unblock_friend";
    public const string EVENT_DATA_VALUE__SEND_GIFT = "send_gift";
    public const string EVENT_DATA_VALUE__REJECT_GIFT = "reject_gift";
    public const string EVENT_DATA_VALUE__ACCEPT_GIFT = "accept_gift";
    public const string EVENT_DATA_VALUE__ADD_FRIEND = "add_friend";
    public const string EVENT_DATA_VALUE__ACCEPT_INVITATION = "accept_invitation";
    public const string EVENT_DATA_VALUE__REJECT_INVITATION = "reject_invitation";
    public const string EVENT_DATA_VALUE__BLOCK_INVITATION = "block_invitation";
    public const string EVENT_DATA_VALUE__GET_SOCIAL_DRAGON = "get_social_dragon";

    // Zen showcase values
    public const string EVENT_DATA_VALUE__ZEN_TEMPLE = "zen_temples";
    // Zen temple values
    public const string EVENT_DATA_VALUE__UPGRADE_ZEN_TEMPLE = "upgrade_zen_temple";

    /// <summary>
    /// crm_offer is both an econ type value and the text of EVENT_NAME__CRM_OFFER. As a type it
    /// goes out on econ_earn or econ_spend, so the event name keeps the two uses apart.
    /// </summary>
    public const string EVENT_DATA_VALUE__CRM_OFFER = "crm_offer";

    //Royal Egg Bank
    public const string EVENT_DATA_VALUE__ROYAL_EGG_BANK = "buy_royal_egg";

    //Dragon Book
    public const string EVENT_DATA_KEY__DRAGON_COUNT = "total_dragons";

    //Dragon Sleep Wake
    public const string EVENT_DATA_VALUE__WAKE = "wake";
    public const string EVENT_DATA_VALUE__SLEEP = "sleep";

    //Generic Values
    public const string EVENT_DATA_KEY__STATE = "state";
    public const string EVENT_DATA_VALUE__ENABLED = "enabled";
    public const string EVENT_DATA_VALUE__DISABLED = "disabled";

    //CRM Offer
    public const string EVENT_NAME__CRM_OFFER = "crm_offer";
    public const string EVENT_DATA_KEY__CRM_OFFER_NAME = "offer_name";
    public const string EVENT_DATA_KEY__CRM_OFFER_ID = "offer_id";
    public const string EVENT_DATA_KEY__CRM_OFFERED_ITEMS = "items_offered";
    public const string EVENT_DATA_KEY__NUMBER_OF_OFFERS = "number_of_offers";
    public const string EVENT_DATA_KEY__CRM_REMAINING_TIME = "remaining_time";
    public const string EVENT_DATA_KEY__TRANSACTION_ID = "transaction_id";
    public const string EVENT_DATA_KEY__OFFER_SHOW_COUNT = "offer_show_count";

    public const string EVENT_DATA_VALUE__CRM_OFFER_VISIBLE = "visible";
    public const string EVENT_DATA_VALUE__CRM_FIRST_POPUP = "first_popup";
    public const string EVENT_DATA_VALUE__CRM_STORE_OPEN = "store_open";
    public const string EVENT_DATA_VALUE__CRM_ITEM_CLICK = "item_click";
    public const string EVENT_DATA_VALUE__CRM_POPUP_SHOWN = "popup_shown";

    public const string EVENT_DATA_VALUE__CRM_OFFER_CLICK = "click";
    public const string EVENT_DATA_VALUE__CRM_OFFER_SUCCESS = "success";
    public const string EVENT_DATA_VALUE__CRM_OFFER_EXPIRED = "expired";
    public const string EVENT_DATA_VALUE__CRM_OFFER_FAIL = "fail";
    public const string EVENT_DATA_VALUE__CRM_HOLDOUT = "holdout";

    /// <summary>
    /// SendCRMOfferEvent puts multiple_offer in place of an offer type when the store opens while
    /// more than one CRM offer exists.
    /// </summary>
    public const string EVENT_DATA_VALUE__CRM_MULTIPLE_OFFER = "multiple_offer";

    //Claim Event
    public const string EVENT_NAME__CLAIM_REWARD = "claim_rewards";

    //Viper Hype
    public const string EVENT_NAME__VIPER_HYPE = "viper_hype";
    public const string EVENT_DATA_VALUE__HYPE = "hype";
    public const string EVENT_DATA_VALUE__HYPE_CONTACT = "contact";
    public const string EVENT_DATA_VALUE__HYPE_VISIBLE = "visible";
    public const string EVENT_DATA_VALUE__HYPE_CLOSE = "close";

    /// <summary>
    /// The language event keys sit apart from the common block. Its type key is the same string as
    /// EVENT_DATA_KEY__TYPE.
    /// </summary>
    public const string EVENT_NAME__LANGUAGE = "language";
    public const string EVENT_DATA_KEY__LANGUAGE_TYPE = "type";
    public const string EVENT_DATA_KEY__LANGUAGE_SAVED_LANG = "saved_lang";
    public const string EVENT_DATA_KEY__LANGUAGE_SYSTEM_LANG = "system_lang";
    public const string EVENT_DATA_KEY__LANGUAGE_SUPPORTED_LANG = "supported_lang";

    public const string EVENT_NAME__SAVE = "save";
    public const string EVENT_NAME__INIT = "init";

    /// <summary>
    /// The warn and ban popup event names and the visible type are public, so code outside this
    /// class can pass them to the analytics tracker directly.
    /// </summary>
    public const string EVENT_NAME__WARN_RECEIVED_POPUP = "warn_received_popup";
    public const string EVENT_NAME__BAN_RECEIVED_POPUP = "ban_received_popup";

    public const string EVENT_TYPE__VISIBLE = "visible";

    /// <summary>
    /// The transaction_id key here has the same text as EVENT_DATA_KEY__TRANSACTION_ID and as the
    /// literal key in SendStoreFunnelIAPEvent.
    /// </summary>
    public const string EVENT_NAME__CLAIM_IAP = "claim_iap";
    public const string EVENT_DATA_KEY__CLAIM_IAP_SKU = "sku";
    public const string EVENT_DATA_KEY__CLAIM_IAP_PAYLOAD = "payload";
    public const string EVENT_DATA_KEY__CLAIM_IAP_TRANSACTION_ID = "transaction_id";

    public const string EVENT_NAME__ITEM_LIST = "item_list ";
    public const string EVENT_DATA_KEY__ITEM_LIST_PAYLOAD = "payload";

    #endregion


    #region API Functions

    private static int _firstLoadEventTimestamp;
    
    // Start Link Id Event
    public static void SendLinkIdEvent(string type, string id)
    {
      // The link event holds only type and linked_id until the common block is added below.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__TYPE, type},
        {EVENT_DATA_KEY__LINKED_ID, id},
      };

      // The common fields are added only when Game.IsLoaded is true, so a link sent before loading
      // finishes carries just its own two keys instead of reading game state.
      if (Game.IsLoaded)
        addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__LINK_ID, data);
    }

    /// <summary>
    /// Reports ofac_iap_status with the caller's type string. Like the link, save and init events,
    /// it adds the common fields only once Game.IsLoaded is true.
    /// </summary>
    public static void SendOfacEvent(string type)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__TYPE, type}
      };

      if (Game.IsLoaded)
        addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__OFAC, data);
    }

    public static void SendLoadEvent(string type, int step)
    {
    }
    /// <summary>
    /// Reports a save with the caller's type. Before Game.IsLoaded is true the event carries only
    /// that type.
    /// </summary>
    public static void SendSaveEvent(string type)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, type}
        };

      if (Game.IsLoaded)
        addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__SAVE, data);
    }

    public static void SendInitEvent(string type)
    {
      // The init event records storage state at call time: whether the database file exists,
      // whether GGSyncManager is enabled and how many binary files GGSaveLoad counts. The bools
      // come out as True or False.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__TYPE, type},
        { "has_db_file", GGSaveLoad.HasDbFile().ToString()},
        { "sync_man_enabled", GGSyncManager.IsEnabled.ToString()},
        { "binary_count", GGSaveLoad.GetBinaryFileCount().ToString()},
      };

      // The common block is added only once Game.IsLoaded is true, so an init event sent during
      // startup carries only these four keys.
      if (Game.IsLoaded)
        addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__INIT, data);
    }

    public static void SendLanguageEvent(string type,
                                         string savedLang,
                                         string systemLang,
                                         string supportedLang)
    {
      // No common fields are added, so this event can be sent in any load state. The four language
      // strings are passed through as given, including nulls.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__LANGUAGE_TYPE, type},
        {EVENT_DATA_KEY__LANGUAGE_SAVED_LANG, savedLang},
        {EVENT_DATA_KEY__LANGUAGE_SYSTEM_LANG, systemLang},
        {EVENT_DATA_KEY__LANGUAGE_SUPPORTED_LANG, supportedLang},
      };

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__LANGUAGE, data);
    }


    public static void SendAssetBundleEvent(string bundle, string source, bool success)
    {
      // No common fields are added here either. success is written as lowercase text by hand
      // instead of with bool.ToString.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__BUNDLE_ID, bundle},
        {EVENT_DATA_KEY__SOURCE, source},
        {EVENT_DATA_KEY__SUCCESS, success ? "true" : "false"}
      };

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ASSET_BUNDLE_DOWNLOAD, data);
    }
    // End Link Id Event

    // Start Showcase Event
    public static void SendZenShowcaseEvent()
    {
      // Reports one fixed showcase item, zen_temples, with no arguments from the caller.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__SHOWCASE_ITEM, EVENT_DATA_VALUE__ZEN_TEMPLE},
      };

      // From here on, most methods add the common fields without the Game.IsLoaded check used
      // above, so the currency, star and stamina reads inside addCommonFields run on every call.
      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__SHOWCASE, data);
    }
    // End Showcase Event

    // Start First Steps Event
    public static void SendFirstStepsEvent(string levelId,
                                           string tutorialId,
                                           string step)
    {
      // All three values are strings from the caller and are sent unchanged, including the step
      // number, which is not parsed.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, levelId},
          {EVENT_DATA_KEY__TUTORIAL_ID, tutorialId},
          {EVENT_DATA_KEY__STEP_NUMBER, step}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__FIRST_STEPS, data);
    }
    // End First Steps Event

    // Start Profile Event
    public static void SendProfileEvent(string name)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__NAME, name}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__PROFILE, data);
    }
    // End Profile Event

    public static void SendFriendInviteEvent(string type,
                                             string[] ids)
    {
      // The ids are joined with a comma and a space into one value, and a null array sends a null
      // value. For example, {"a", "b"} becomes "a, b", and an empty array becomes an empty string.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, type},
          {EVENT_DATA_KEY__FB_ID, ids == null ? null : string.Join(", ", ids)}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__FRIENDS_INVITE, data);
    }

    public static void SendFriendsEvent(string type,
                                        string servId,
                                        string friendType)
    {
      // Reports a friend action with its type, the servogram id of the other player and the
      // add-friend type, each passed through unchanged.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, type},
          {EVENT_DATA_KEY__SERVO_ID, servId},
          {EVENT_DATA_KEY__FRIEND_TYPE, friendType}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__FRIENDS, data);
    }


    // Start Nickname Event
    public static void SendNicknameEvent(string nickname)
    {
      // Sends the chosen nickname as given, alongside the common fields.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__NICKNAME, nickname},
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_NICKNAME, data);
    }
    // End Nickname Event


    // Start Score Attack endgame Event
    public static void SendScoreAttackEndgameEvent(string levelId,
                                                   int levelIndex,
                                                   int score,
                                                   int duration,
                                                   int shovelsUsed,
                                                   int bombsUsed,
                                                   int swappersUsed)
    {
      // Each int is written with ToString. The level id string goes under level and its index
      // under level_index.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, levelId},
          {EVENT_DATA_KEY__LEVEL_INDEX, levelIndex.ToString()},
          {EVENT_DATA_KEY__SCORE, score.ToString()},
          {EVENT_DATA_KEY__DURATION, duration.ToString()},
          {EVENT_DATA_KEY__SHOVELS_USED, shovelsUsed.ToString()},
          {EVENT_DATA_KEY__BOMBS_USED, bombsUsed.ToString()},
          {EVENT_DATA_KEY__SWAPPERS_USED, swappersUsed.ToString()},
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__SCORE_ATTACK_ENDGAME, data);
    }
    // End Score Attack endgame Event

    // Start SCORE ATTACK  Event
    public static void SendScoreAttackObjects(string levelId,
                                              int levelIndex,
                                              MatchObjectDefinition i_objectDef,
                                              long i_itemIID)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, levelId},
          {EVENT_DATA_KEY__LEVEL_INDEX, levelIndex.ToString()},
        };

      addCommonFields(data);
      // addItemFields appends the six item keys after the common block. The instance id is
      // recorded only when the definition is not null; otherwise item_iid is -1.
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__SCORE_ATTACK_OBJECT, data);
    }
    // End SCORE ATTACK  Event

    // Start Event Over Popup Event
    public static void SendEventOverPopupEvent(string i_wasOfferAccepted,
                                               MatchObjectDefinition i_objectDef,
                                               long i_itemIID,
                                               string i_fractionOfTierComplete,
                                               string gemAmount)
    {
      // The taken flag, tier fraction and gem amount arrive already as strings and are not checked
      // or formatted here.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TAKEN, i_wasOfferAccepted},
          {EVENT_DATA_KEY__FRACTION_OF_TIER_COMPLETE, i_fractionOfTierComplete},
          {EVENT_DATA_KEY__AMOUNT, gemAmount}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);


      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_OVER_POPUP, data);
    }
    // End Event Over Popup Event

    // Start Event Over Popup Event
    public static void SendEventOverDoubleEvent(string i_step,
                                                int[] i_objectIndices,
                                                int i_totalObjects,
                                                int i_spinNumber,
                                                string gemAmount)
    {
      // spin_number and total_objects come from ints, while amount is the caller's gem string.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__STEP, i_step},
          {EVENT_DATA_KEY__SPIN_NUMBER, i_spinNumber.ToString()},
          {EVENT_DATA_KEY__AMOUNT, gemAmount},
          {EVENT_DATA_KEY__TOTAL_OBJECTS, i_totalObjects.ToString()},
        };

      addCommonFields(data);

      // object_1 to object_3 are added only for a non-null array. Indices 0, 1 and 2 are then
      // read, so such an array needs at least three entries, and extra entries are ignored. For
      // example, {4, 7, 2} sends object_1=4, object_2=7 and object_3=2.
      if (i_objectIndices != null)
      {
        data.Add(EVENT_DATA_KEY__OBJECT_1, i_objectIndices[0].ToString());
        data.Add(EVENT_DATA_KEY__OBJECT_2, i_objectIndices[1].ToString());
        data.Add(EVENT_DATA_KEY__OBJECT_3, i_objectIndices[2].ToString());
      }

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_DOUBLE_POPUP, data);
    }
    // End Event Over Popup Event

    // Start Progression Dupe Event
    public static void SendProgressionDupeEvent(string i_step,
                                                MatchObjectDefinition i_objectDef,
                                                long i_itemIID,
                                                double cooldown,
                                                long gemAmount = -1)
    {
      // cooldown is a double written with the current culture's formatting, so its decimal
      // separator follows the device locale.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__STEP, i_step}, {EVENT_DATA_KEY__COOLDOWN, cooldown.ToString()}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);

      // amount is added after the item fields. When the caller passes no gem amount, the default
      // of -1 is sent as "-1".
      data.Add(EVENT_DATA_KEY__AMOUNT, gemAmount.ToString());

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__PROGRESSION_DUPE_FUNNEL, data);
    }
    // End Progression Dupe Event

    // Start Timed Bundle Event
    public static void SendTimedBundleEvent(string i_offerType,
                                            string i_step,
                                            string i_chestId,
                                            double cooldown)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__OFFER_TYPE, i_offerType},
          {EVENT_DATA_KEY__STEP, i_step},
          {EVENT_DATA_KEY__CHEST_ID, i_chestId.ToLower()},
          {EVENT_DATA_KEY__CHEST_COOLDOWN, cooldown.ToString()}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__OFFERS, data);
    }
    // End Timed Bundle Event

    // Start Level Failed
    public static void SendLoadFailedEvent(string i_levelId)
    {
      // Sends only the level id with the common block, under the load_failed event name.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__LEVEL, i_levelId}
      };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__LOAD_FAILED, data);
    }

    //Start Rewards Chest Event
    public static void SendRewardChestEvent(string i_chestType,
                                            string i_step,
                                            string i_chestId,
                                            int i_chest_room_slot,
                                            int i_cooldown)
    {
      // The room slot and cooldown are ints written as text. The chest id is sent as given, unlike
      // the offers event, which lower-cases it.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__CHEST_TYPE, i_chestType},
          {EVENT_DATA_KEY__STEP, i_step},
          {EVENT_DATA_KEY__CHEST_ID, i_chestId},
          {EVENT_DATA_KEY__CHEST_ROOM_SLOT, i_chest_room_slot.ToString()},
          {EVENT_DATA_KEY__CHEST_COOLDOWN, i_cooldown.ToString()}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__REWARD_CHESTS, data);
    }
    //End Rewards Chest Event

    //Send CRM Redeem Items
    public static void SendCRMRedeemItemEvent(string type, System.Collections.Generic.Dictionary<string, int> data)
    {
      // The int dictionary is encoded into one JSON text with the Unity Purchasing MiniJson
      // encoder and sent under payload. For example, a map with one key gem set to 50 becomes
      // {"gem":50}. The event name redeem_rewards is written inline.
      var dic = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, type},
          {EVENT_DATA_KEY__PAYLOAD, UnityEngine.Purchasing.MiniJson.JsonEncode(data)},
        };

      addCommonFields(dic);
      LorraVex.GetAnalytics().TrackEvent("redeem_rewards", dic);
    }
    // Start Daily Quest Event
    public static void SendDailyQuestEvent(string i_questId,
                                           string i_step)
    {
      // Neither quest event adds the common fields. A daily quest sends quest_id and step, and an
      // event quest sends quest_id alone.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__QUEST_ID, i_questId},
          {EVENT_DATA_KEY__STEP, i_step},
        };

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__DAILY_QUEST, data);
    }
    // End Daily Quest Event

    // Start Event Quest Event
    public static void SendEventQuestEvent(string i_questId)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__QUEST_ID, i_questId},
        };

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_QUEST, data);
    }
    // End Event Quest Event

    // Start Event Funnel  Event
    public static void SendEventFunnelEvent(string i_eventName,
                                            string i_step)
    {
      // The live-event name and its step, for example one of the LIVE_EVENT values above, are sent
      // as given.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__EVENT_NAME, i_eventName},
          {EVENT_DATA_KEY__STEP, i_step},
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_FUNNEL, data);
    }
    // End Event Funnel Event

    //Event Score
    public static void SendEventScoreEvent(string i_event_name,
                                           string i_type,
                                           string i_item_id,
                                           int i_amount,
                                           int i_score)
    {
      // Reports a modular event score: the event name, type and item id as given, and the amount
      // and score as int text.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__EVENT_NAME, i_event_name},
          {EVENT_DATA_KEY__TYPE, i_type},
          {EVENT_DATA_KEY__ITEM_ID, i_item_id},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()},
          {EVENT_DATA_KEY__SCORE, i_score.ToString()}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_SCORE, data);
    }

    // Start Event Reward Event
    public static void SendEventRewardEvent(string i_eventName,
                                            string i_tierId,
                                            MatchObjectDefinition i_objectDef)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__EVENT_NAME, i_eventName},
          {EVENT_DATA_KEY__TIER_ID, i_tierId}
        };

      addCommonFields(data);
      // 0 is passed as the instance id, so item_iid is sent as "0" when a definition is given and
      // "-1" when it is null.
      addItemFields(data, i_objectDef, 0);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__EVENT_REWARD, data);
    }
    // End Event Reward Event

    public static void SendRewardClaimEvent(string i_itemsList,
                                            string i_step)
    {
      // The item list is a preformatted string from the caller, sent under payload together with
      // the step.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__PAYLOAD, i_itemsList},
          {EVENT_DATA_KEY__STEP, i_step},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CLAIM_REWARD, data);
    }

    // Cloud Migrate
    public static void SendCloudMigrateEvent(string i_deviceId, string i_fbId)
    {
      // The device and account ids use inline key names instead of constants. Null values are
      // passed through.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {"device_id" , i_deviceId},
          { "facebook_id", i_fbId},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CLOUD_MIGRATE, data);
    }

    // Start Alarm Funnel Event
    public static void SendAlarmFunnelEvent(string i_type, string i_alarmId, string i_alarmIndex)
    {
      // The alarm id and index are already strings, and their keys are written inline.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, i_type},
          {"alarm_id", i_alarmId},
          {"alarm_index", i_alarmIndex}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ALARM_FUNNEL, data);
    }
    // End Alarm Funnel Event

    public static void SendRewardedFunnelEvent(string i_type, string i_step)
    {
      // The rewarded type goes under rewarded_type, not type, so it does not clash with the type
      // key used by other events.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__REWARDED_TYPE, i_type},
          {EVENT_DATA_KEY__STEP, i_step},
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__REWARDED_FUNNEL, data);
    }
    // Start Cloud Save Event
    public static void SendCloudSaveEvent(string i_type, string i_screen, string details = null, bool addCommon = true)
    {
      // Only type and screen are added up front. The optional details key and the common block
      // depend on the arguments.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, i_type},
          {EVENT_DATA_KEY__SCREEN, i_screen}
        };

      // details is set only when it is not null, so otherwise the key is missing rather than sent
      // as null.
      if (details != null)
      {
        data[EVENT_DATA_KEY__DETAILS] = details;
      }
      // Passing addCommon as false leaves out the common block entirely, so the event carries only
      // type, screen and possibly details.
      if (addCommon)
      {
        addCommonFields(data);
      }

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CLOUD_FUNNEL, data);
    }
    // End Cloud Save Event

    // Start UI Event
    public static void SendUIEvent(string i_activeScreen,
                                   string i_buttonName)
    {
      // The button name is sent under type and the active screen under screen.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, i_buttonName},
          {EVENT_DATA_KEY__SCREEN, i_activeScreen}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__UI, data);
    }
    // End UI Event

    // Start Tutorial Funnel
    public static void SendTutorialEvent(string i_level, string i_item, int i_step)
    {
      // The tutorial step is an int written as text. Level and item are strings passed through.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_level},
          {EVENT_DATA_KEY__ITEM, i_item},
          {EVENT_DATA_KEY__STEP, i_step.ToString()}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__TUTORIAL_FUNNEL, data);
    }
    // End Tutorial Funnel

    public static void SendMergeEvent(string i_level,
                                      MatchObjectDefinition i_objectDef,
                                      long i_itemIID,
                                      int i_mergeObjetCount,
                                      int i_comboIndex,
                                      bool isHomeLevel)
    {
      // count is the number of merged objects and combo the combo index, both written as text.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_level},
          {EVENT_DATA_KEY__COUNT, i_mergeObjetCount.ToString()},
          {EVENT_DATA_KEY__COMBO, i_comboIndex.ToString()}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);
      // The stamina totals are added only for home levels, after the item fields, so merges
      // elsewhere carry no stamina keys.
      if (isHomeLevel)
      {
        addStaminaFields(data);
      }
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__MERGE, data);
    }

    private static void addStaminaFields(System.Collections.Generic.Dictionary<string, string> eventDataMap)
    {
      // Reads total and remaining work capacity from Monster at call time. Both keys are inserted
      // with Add, so one map can receive them only once.
      eventDataMap.Add(EVENT_DATA_KEY__STAMINA_TOTAL, Monster.GetTotalWorkCapacity().ToString());
      eventDataMap.Add(EVENT_DATA_KEY__STAMINA_LEFT,
                       Monster.GetTotalRemainingWorkCapacity().ToString());
    }

    public static void SendStartLevelEvent(bool i_isHomeLevel,
                                           bool i_newGame,
                                           string i_level,
                                           int i_levelWon,
                                           int i_levelPlayed,
                                           int i_totalLevelsPlayed,
                                           int i_currentCoin,
                                           int i_currentGem,
                                           int i_currentStone,
                                           bool i_isSecret,
                                           bool i_isChallenge)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {
            EVENT_DATA_KEY__TYPE,
            i_isHomeLevel ? EVENT_DATA_VALUE__CAMP : i_newGame ? EVENT_DATA_VALUE__NEW_GAME : EVENT_DATA_VALUE__MID_GAME
          }, {EVENT_DATA_KEY__LEVEL, i_level},
          {EVENT_DATA_KEY__LEVEL_INDEX, i_levelWon.ToString()},
          {EVENT_DATA_KEY__GAME_INDEX, i_totalLevelsPlayed.ToString()},
          {EVENT_DATA_KEY__COIN, i_currentCoin.ToString()},
          {EVENT_DATA_KEY__GEM, i_currentGem.ToString()},
          {EVENT_DATA_KEY__STONE, i_currentStone.ToString()},
          {EVENT_DATA_KEY__SECRET, i_isSecret.ToString()},
          {EVENT_DATA_KEY__CHALLENGE, i_isChallenge.ToString()}
        };

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__START, data);
    }

    public static void SendEndLevelEvent(EnumLevelEndStatus i_levelEndState,
                                         string i_level,
                                         int i_levelPlayed,
                                         int i_totalLevelsPlayed,
                                         float i_duration,
                                         int i_score,
                                         int i_mergeCount,
                                         int i_movesCount,
                                         int i_orderCount,
                                         int i_comboCount,
                                         bool i_quest1Completed,
                                         bool i_quest2Completed,
                                         bool i_quest3Completed,
                                         int i_coinsEarned,
                                         int i_gemsEarned,
                                         int i_stonesEarned,
                                         int i_noOfTilesHealedByMerge,
                                         int i_noOfTilesHealedByHearts,
                                         int i_noOfTilesHealedByBoosters,
                                         int i_noOfTilesHealedAutomaticallyAtEnd,
                                         bool i_allHealed,
                                         bool i_isSecret,
                                         bool i_isHomeLevel,
                                         bool i_isChallengeLevel,
                                         bool i_isChallengeOptional,
                                         int i_totalDeadTiles,
                                         int i_totalSuperDeadLandLeft,
                                         int i_totalHealAmountNeededForDeadTilesAtEnd)
    {
      // eventValue starts as success, so any EnumLevelEndStatus value without a case below is also
      // reported as success.
      string eventValue = EVENT_DATA_VALUE__SUCCESS;

      switch (i_levelEndState)
      {
        case EnumLevelEndStatus.SUCCESS:
          eventValue = EVENT_DATA_VALUE__SUCCESS;
          break;
        case EnumLevelEndStatus.LOSE:
          eventValue = EVENT_DATA_VALUE__LOSE;
          break;
        case EnumLevelEndStatus.LEAVE:
          eventValue = EVENT_DATA_VALUE__LEAVE;
          break;
        case EnumLevelEndStatus.CAMP:
          eventValue = EVENT_DATA_VALUE__CAMP;
          break;
        case EnumLevelEndStatus.RESTART:
          eventValue = EVENT_DATA_VALUE__RESTART;
          break;
      }

      // Here level_index comes from i_levelPlayed, whereas the start event uses i_levelWon.
      // duration is a float formatted with the current culture, so 12.5 may appear as 12,5 on some
      // locales.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
        {EVENT_DATA_KEY__TYPE, eventValue}, {EVENT_DATA_KEY__LEVEL, i_level},
        {EVENT_DATA_KEY__LEVEL_INDEX, i_levelPlayed.ToString()},
        {EVENT_DATA_KEY__GAME_INDEX, i_totalLevelsPlayed.ToString()},
        {EVENT_DATA_KEY__DURATION, i_duration.ToString()},
        {EVENT_DATA_KEY__SCORE, i_score.ToString()},
        {EVENT_DATA_KEY__MERGE_COUNT, i_mergeCount.ToString()},
        {EVENT_DATA_KEY__MOVES_COUNT, i_movesCount.ToString()},
        {EVENT_DATA_KEY__ORDER_COUNT, i_orderCount.ToString()},
        {EVENT_DATA_KEY__COMBO_COUNT, i_comboCount.ToString()},
        {EVENT_DATA_KEY__QUEST_1, i_quest1Completed.ToString()},
        {EVENT_DATA_KEY__QUEST_2, i_quest2Completed.ToString()},
        {EVENT_DATA_KEY__QUEST_3, i_quest3Completed.ToString()},
        {EVENT_DATA_KEY__COIN_EARNED, i_coinsEarned.ToString()},
        {EVENT_DATA_KEY__GEM_EARNED, i_gemsEarned.ToString()},
        {EVENT_DATA_KEY__STONE_EARNED, i_stonesEarned.ToString()},
        {EVENT_DATA_KEY__LH_MERGE, i_noOfTilesHealedByMerge.ToString()},
        {EVENT_DATA_KEY__LH_HEART, i_noOfTilesHealedByHearts.ToString()},
        {EVENT_DATA_KEY__LH_BOOST, i_noOfTilesHealedByBoosters.ToString()},
        {EVENT_DATA_KEY__LH_END, i_noOfTilesHealedAutomaticallyAtEnd.ToString()},
        {EVENT_DATA_KEY__ALL_HEALED, i_allHealed.ToString()},
        {EVENT_DATA_KEY__SECRET, i_isSecret.ToString()},
        {EVENT_DATA_KEY__OPTIONAL, i_isChallengeOptional.ToString()},
        {EVENT_DATA_KEY__TOTAL_DEAD_TILES, i_totalDeadTiles.ToString()},
        {EVENT_DATA_KEY__TOTAL_SUPER_DEADLAND_LEFT, i_totalSuperDeadLandLeft.ToString()},
        {EVENT_DATA_KEY__TOTAL_UNHEALED_AREA, i_totalHealAmountNeededForDeadTilesAtEnd.ToString()}
      };

      // Stamina keys are added only for home levels. The challenge flag is added on its own
      // afterwards, so all three precede the common block and none of them may already exist.
      if (i_isHomeLevel)
      {
        addStaminaFields(data);
      }

      data.Add(EVENT_DATA_KEY__CHALLENGE, i_isChallengeLevel.ToString());

      addCommonFields(data);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__END_GAME, data);
    }

    // ECON_EARN and ECON_SPEND #Revenue

    // Start Revenue event tracking
    public static void SendRevenueEvent(PremiumCurrencyPackDefinition i_premiumPackDef, UnityEngine.Purchasing.Product i_product)
    {
      // Nothing is tracked when either the pack definition or the product is null.
      if ((i_premiumPackDef != null) && (i_product != null))
      {
        // localizedPrice is a decimal. Multiplying by 100 and calling Convert.ToInt32 rounds to
        // the nearest whole cent, with halves going to the even number. For example, 4.99 gives
        // 499 and 0.125 gives 12.5, which becomes 12. A result beyond the int range throws
        // OverflowException.
        int revenueInCents = System.Convert.ToInt32(i_product.metadata.localizedPrice * 100);

        // If the receipt text cannot be resolved into a receipt object, the method returns without
        // tracking anything.
        UnityReceiptObject unityRO = GGIAPStoreHelper.ResolveUnityReceiptObject(i_product.receipt);
        if (unityRO == null)
          return;

        string receipt = string.Empty;
        string signature = string.Empty;

        // The receipt and signature stay empty strings unless an Android receipt is present. The
        // purchase token is used as the receipt only when that receipt's JSON object is also
        // present.
        if (unityRO.androidReceipt != null)
        {
          if (unityRO.androidReceipt.jsonObject != null)
            receipt = unityRO.androidReceipt.jsonObject.purchaseToken;

          signature = unityRO.androidReceipt.Signature;
        }

        // The map holds the store transaction id, ISO currency code, product ids and product type.
        // addPackFields then appends the four item keys, and revenue events get no common fields.
        var dic = new System.Collections.Generic.Dictionary<string, string>()
        {
          { "transactionID", i_product.transactionID },
          { "isoCurrencyCode", i_product.metadata.isoCurrencyCode },
          { "productId", i_product.definition.id },
          { "productStoreId", i_product.definition.storeSpecificId },
          { "productType", i_product.definition.type.ToString() },
          { "receipt", receipt },
          { "signature", signature }
        };

        GGAnalyticsHelper.addPackFields(dic, i_premiumPackDef);
        // TrackRevenue takes the amount in cents as its own argument, separate from the
        // descriptive map.
        LorraVex.GetAnalytics().TrackRevenue(revenueInCents, dic);
      }
    }

    public static string CreateServerRevenueEvent(PremiumCurrencyPackDefinition i_premiumPackDef, UnityEngine.Purchasing.Product i_product)
    {
      // Stays null, and is returned as null, when either argument is null or the receipt cannot be
      // resolved.
      string eventString = null;

      if (i_premiumPackDef != null && i_product != null)
      {
        int revenueInCents = System.Convert.ToInt32(i_product.metadata.localizedPrice * 100);

        UnityReceiptObject unityRO = GGIAPStoreHelper.ResolveUnityReceiptObject(i_product.receipt);
        if (unityRO != null)
        {
          string receipt = string.Empty;
          string signature = string.Empty;


          // These follow the same receipt rules as SendRevenueEvent, written as conditional
          // expressions: each stays empty unless an Android receipt exists, and the token also
          // needs that receipt's JSON object.
          receipt = unityRO.androidReceipt == null || unityRO.androidReceipt.jsonObject == null ? string.Empty : unityRO.androidReceipt.jsonObject.purchaseToken;
          signature = unityRO.androidReceipt == null ? string.Empty : unityRO.androidReceipt.Signature;


          var dic = new System.Collections.Generic.Dictionary<string, string>()
          {
            { "transactionID", i_product.transactionID },
            { "isoCurrencyCode", i_product.metadata.isoCurrencyCode },
            { "productId", i_product.definition.id },
            { "productStoreId", i_product.definition.storeSpecificId },
            { "productType", i_product.definition.type.ToString() },
            { "receipt", receipt },
            { "signature", signature }
          };

          addPackFields(dic, i_premiumPackDef);
          // The created event is cast with as, so a result that is not an Event becomes null.
          // Json.NET then serializes it to the text "null" instead of returning a null string.
          var e = LorraVex.GetAnalytics().CreateServerRevenueEvent("GramAnalytics", revenueInCents, dic) as Event;
          eventString = Newtonsoft.Json.JsonConvert.SerializeObject(e);
        }
      }

      return eventString;
    }

    // End Revenue event tracking

    // Start Economy Earn event tracking
    public static void SendEconEarnEvent(CurrencyID i_currency,
                                         EnumEconEarnType i_earnType,
                                         string i_levelID,
                                         MatchObjectDefinition i_objectDef,
                                         long i_itemIID,
                                         int i_amount,
                                         string i_redeemedCode = null,
                                         string i_redeemedGiftId = null,
                                         MDCRMOffer offer = null)
    {
      string eventValue = string.Empty;

      // eventValue starts empty, so an earn type without a case is sent with an empty type.
      // BUY_STONE is reported as stone, while the spend side reports its BUY_STONE as buy_stone.
      switch (i_earnType)
      {
        case EnumEconEarnType.BUY_COIN:
          eventValue = EVENT_DATA_VALUE__BUY_COIN;
          break;
        case EnumEconEarnType.BUY_ENERGY:
          eventValue = EVENT_DATA_VALUE__BUY_ENERGY;
          break;
        case EnumEconEarnType.BUY_STONE:
          eventValue = EVENT_DATA_VALUE__STONE;
          break;
        case EnumEconEarnType.COLLECT:
          eventValue = EVENT_DATA_VALUE__COLLECT;
          break;
        case EnumEconEarnType.DAILY:
          eventValue = EVENT_DATA_VALUE__DAILY;
          break;
        case EnumEconEarnType.IAP:
          eventValue = EVENT_DATA_VALUE__IAP;
          break;
        case EnumEconEarnType.SELL:
          eventValue = EVENT_DATA_VALUE__SELL;
          break;
        case EnumEconEarnType.TIME_PASS:
          eventValue = EVENT_DATA_VALUE__TIME_PASS;
          break;
        case EnumEconEarnType.CRM_CODE_REDEEM:
          eventValue = EVENT_DATA_VALUE__REDEEMED_CODE;
          break;
        case EnumEconEarnType.REWARDED:
          eventValue = EVENT_DATA_VALUE__REWARDED;
          break;
        case EnumEconEarnType.CRM_OFFER:
          eventValue = EVENT_DATA_VALUE__CRM_OFFER;
          break;
      }

      string currency = getCurrencyStrValue(i_currency);

      System.Collections.Generic.Dictionary<string, string> data;
      // A code redemption sends redeemed_code in place of level. Every other earn type sends the
      // level id.
      if (i_earnType == EnumEconEarnType.CRM_CODE_REDEEM)
      {
        data = new System.Collections.Generic.Dictionary<string, string>()
       {
          {EVENT_DATA_KEY__CURRENCY, currency},
          {EVENT_DATA_KEY__TYPE, eventValue},
          {EVENT_DATA_KEY__REDEEMED_CODE, i_redeemedCode},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()}
       };
      }
      else if (i_earnType == EnumEconEarnType.CRM_CODE_REDEEM)
      {
        data = new System.Collections.Generic.Dictionary<string, string>()
       {
          {EVENT_DATA_KEY__CURRENCY, currency},
          {EVENT_DATA_KEY__TYPE, eventValue},
          {EVENT_DATA_KEY__REDEEMED_GIFT_ID, i_redeemedCode},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()}
       };
      }
      else
      {
        data = new System.Collections.Generic.Dictionary<string, string>()
          {
            {EVENT_DATA_KEY__CURRENCY, currency},
            {EVENT_DATA_KEY__TYPE, eventValue},
            {EVENT_DATA_KEY__LEVEL, i_levelID},
            {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()}
          };
      }

      addCommonFields(data);

      // Item fields are skipped for code redemptions, so those events carry no item keys unless an
      // offer adds item_id below.
      if (i_earnType != EnumEconEarnType.CRM_CODE_REDEEM)
      {
        addItemFields(data, i_objectDef, i_itemIID);
      }

      if (offer != null)
      {
        // addItemFields has already added item_id for types other than code redemption, so it is
        // overwritten through the indexer. For a code redemption the key is absent and is added.
        // Either way the offer id replaces the item's prefab name.
        if (data.ContainsKey(EVENT_DATA_KEY__ITEM_ID))
        {
          data[EVENT_DATA_KEY__ITEM_ID] = offer.Id;
        }
        else
        {
          data.Add(EVENT_DATA_KEY__ITEM_ID, offer.Id);
        }
      }

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_EARN, data);
    }

    /// <summary>
    /// Sends the same shape as the code-redemption branch of SendEconEarnEvent, without needing a
    /// level, item or enum type.
    /// </summary>
    public static void SendCRMCodeRedeemEconEarnEvent(CurrencyID i_currency,
                                                   int i_amount,
                                                   string i_redeemedCode)
    {
      string currency = getCurrencyStrValue(i_currency);


      var data = new System.Collections.Generic.Dictionary<string, string>()
       {
          {EVENT_DATA_KEY__CURRENCY, currency},
          {EVENT_DATA_KEY__TYPE, EVENT_DATA_VALUE__REDEEMED_CODE},
          {EVENT_DATA_KEY__REDEEMED_CODE, i_redeemedCode},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()}
       };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_EARN, data);
    }

    /// <summary>
    /// Mirrors the code-redeem earn event but sends it as econ_spend. Its type is still
    /// redeemed_code.
    /// </summary>
    public static void SendCRMCodeReturnEconSpendEvent(CurrencyID i_currency,
                                                   int i_amount,
                                                   string i_redeemedCode)
    {
      string currency = getCurrencyStrValue(i_currency);


      var data = new System.Collections.Generic.Dictionary<string, string>()
       {
          {EVENT_DATA_KEY__CURRENCY, currency},
          {EVENT_DATA_KEY__TYPE,  EVENT_DATA_VALUE__REDEEMED_CODE},
          {EVENT_DATA_KEY__REDEEMED_CODE, i_redeemedCode},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()}
       };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_SPEND, data);
    }

    /// <summary>
    /// The type is still redeemed_code, but the gift id goes under redeemed_gift_id instead of the
    /// code key.
    /// </summary>
    public static void SendCRMGiftRedeemEconEarnEvent(CurrencyID i_currency,
                                                   int i_amount,
                                                   string i_id)
    {
      string currency = getCurrencyStrValue(i_currency);


      var data = new System.Collections.Generic.Dictionary<string, string>()
       {
          {EVENT_DATA_KEY__CURRENCY, currency},
          {EVENT_DATA_KEY__TYPE, EVENT_DATA_VALUE__REDEEMED_CODE},
          {EVENT_DATA_KEY__REDEEMED_GIFT_ID, i_id},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()}
       };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_EARN, data);
    }
    // End Economy Earn event tracking

    // Start Economy Spend event tracking
    public static void SendEconSpendEvent(CurrencyID i_currency,
                                          EnumEconSpendType i_spendType,
                                          string i_levelID,
                                          MatchObjectDefinition i_objectDef,
                                          long i_itemIID,
                                          int i_amount,
                                          string i_objectName = null,
                                          string i_objectFID = null)
    {
      string eventValue = string.Empty;

      // eventValue starts empty, so a spend type without a case is sent with an empty type. Spin
      // and respin reuse the event-double values, and BUY_TIME, DOUBLE_REWARD and DUPLICATE use
      // the revenue values.
      switch (i_spendType)
      {
        case EnumEconSpendType.BUY_ITEM:
          eventValue = EVENT_DATA_VALUE__BUY_ITEM;
          break;
        case EnumEconSpendType.BUY_COIN:
          eventValue = EVENT_DATA_VALUE__BUY_COIN;
          break;
        case EnumEconSpendType.BUY_ENERGY:
          eventValue = EVENT_DATA_VALUE__BUY_ENERGY;
          break;
        case EnumEconSpendType.BUY_STONE:
          eventValue = EVENT_DATA_VALUE__BUY_STONE;
          break;
        case EnumEconSpendType.LEVEL_REWARD:
          eventValue = EVENT_DATA_VALUE__LEVEL_REWARD;
          break;
        case EnumEconSpendType.SPEEDUP:
          eventValue = EVENT_DATA_VALUE__SPEEDUP;
          break;
        case EnumEconSpendType.UNLOCK:
          eventValue = EVENT_DATA_VALUE__UNLOCK;
          break;
        case EnumEconSpendType.WAKE_UP:
          eventValue = EVENT_DATA_VALUE__WAKE_UP;
          break;
        case EnumEconSpendType.PLAY_LEVEL:
          eventValue = EVENT_DATA_VALUE__PLAY_LEVEL;
          break;
        case EnumEconSpendType.BUY_GACHA:
          eventValue = EVENT_DATA_VALUE__BUY_GACHA;
          break;
        case EnumEconSpendType.BUY_TIME:
          eventValue = EVENT_DATA_VALUE__BUY_TIME;
          break;
        case EnumEconSpendType.DOUBLE_REWARD:
          eventValue = EVENT_DATA_VALUE__DOUBLE_REWARD;
          break;
        case EnumEconSpendType.DUPLICATE:
          eventValue = EVENT_DATA_VALUE__DUPLICATE;
          break;
        case EnumEconSpendType.SPIN:
          eventValue = EVENT_DATA_VALUE__EVENT_DOUBLE_SPIN;
          break;
        case EnumEconSpendType.RESPIN:
          eventValue = EVENT_DATA_VALUE__EVENT_DOUBLE_RESPIN;
          break;
        case EnumEconSpendType.EVENT_FINAL_ITEM:
          eventValue = EVENT_DATA_VALUE__EVENT_FINAL_ITEM;
          break;
        case EnumEconSpendType.BUY_HEART:
          eventValue = EVENT_DATA_VALUE__HEART;
          break;
        case EnumEconSpendType.PLAY_SCORE_ATTACK:
          eventValue = EVENT_DATA_VALUE__SCORE_ATTACK;
          break;
        case EnumEconSpendType.BOOSTER_PURCHASE:
          eventValue = EVENT_DATA_VALUE__BOOSTER;
          break;
        case EnumEconSpendType.SPINNER_STANDARD:
          eventValue = EVENT_DATA_VALUE__STANDARD_SPINNER;
          break;
        case EnumEconSpendType.SPINNER_PREMIUM:
          eventValue = EVENT_DATA_VALUE__STANDARD_PREMIUM;
          break;
        case EnumEconSpendType.BUY_ITEM_KALA:
          eventValue = EVENT_DATA_VALUE__BUY_ITEM_KALA;
          break;
        case EnumEconSpendType.UPGRADE_ZEN_TEMPLE:
          eventValue = EVENT_DATA_VALUE__UPGRADE_ZEN_TEMPLE;
          break;
        case EnumEconSpendType.SKIP_GOAL:
          eventValue = EVENT_DATA_VALUE__SKIP_GOAL;
          break;
      }

      string currency = getCurrencyStrValue(i_currency);

      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__CURRENCY, currency}, {EVENT_DATA_KEY__TYPE, eventValue},
          {EVENT_DATA_KEY__LEVEL, i_levelID}, {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()},
        };

      addCommonFields(data);
      // When no definition is given, i_objectName and i_objectFID still fill item and item_fid
      // through the fallback in addItemFields. The level, instance id, item_id and chain order
      // then keep their defaults.
      addItemFields(data, i_objectDef, i_itemIID, i_objectName, i_objectFID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_SPEND, data);
    }

    public static void SendCRMOfferEconSpendEvent(string i_offerID,
                                                  int i_amount)
    {
      // The six item keys, currency and level are written here directly, with -1 for level,
      // instance and chain order and empty strings elsewhere. addCommonFields writes none of these
      // keys, so its Add calls cannot collide with them.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE,  EVENT_DATA_VALUE__CRM_OFFER},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()},
          {EVENT_DATA_KEY__ITEM_ID, i_offerID},
          //hardcoded attributes to match the iOS
          {EVENT_DATA_KEY__ITEM, string.Empty},
          {EVENT_DATA_KEY__ITEM_LEVEL, "-1"},
          {EVENT_DATA_KEY__ITEM_FAMILY_ID, string.Empty},
          {EVENT_DATA_KEY__ITEM_INSTANCE_ID, "-1"},
          {EVENT_DATA_KEY__CHAIN_ORDER, "-1"},
          {EVENT_DATA_KEY__CURRENCY, string.Empty},
          {EVENT_DATA_KEY__LEVEL, string.Empty},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_SPEND, data);
    }

    public static void SendEggBankEconSpendEvent(int i_amount,
                                                  CurrencyID i_currency)
    {
      // Uses the same fixed item placeholders as SendCRMOfferEconSpendEvent. item_id is null here,
      // and the currency is mapped by getCurrencyStrValue instead of left empty.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE,  EVENT_DATA_VALUE__ROYAL_EGG_BANK},
          {EVENT_DATA_KEY__AMOUNT, i_amount.ToString()},
          {EVENT_DATA_KEY__ITEM_ID, null},
          //hardcoded attributes to match the iOS
          {EVENT_DATA_KEY__ITEM, string.Empty},
          {EVENT_DATA_KEY__ITEM_LEVEL, "-1"},
          {EVENT_DATA_KEY__ITEM_FAMILY_ID, string.Empty},
          {EVENT_DATA_KEY__ITEM_INSTANCE_ID, "-1"},
          {EVENT_DATA_KEY__CHAIN_ORDER, "-1"},
          {EVENT_DATA_KEY__CURRENCY, getCurrencyStrValue(i_currency)},
          {EVENT_DATA_KEY__LEVEL, string.Empty},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ECON_SPEND, data);
    }

    // Start Level Reward Event
    public static void SendLevelRewardEvent(string i_levelID,
                                            MatchObjectDefinition i_objectDef,
                                            long i_itemIID,
                                            bool i_takeHome,
                                            CurrencyID i_currency,
                                            int i_price)
    {
      string currency = getCurrencyStrValue(i_currency);

      // taken is the take-home flag as True or False, and price goes with the mapped currency
      // string. The item fields follow the common block.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_levelID}, {EVENT_DATA_KEY__TAKEN, i_takeHome.ToString()},
          {EVENT_DATA_KEY__CURRENCY, currency}, {EVENT_DATA_KEY__PRICE, i_price.ToString()}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__LEVEL_REWARD, data);
    }
    // End Level Reward Event

    // Start Store Funnel Event
    public static void SendStoreFunnelEvent(string i_storeType,
                                            string i_eventType,
                                            MatchObjectDefinition i_objectDef,
                                            long i_itemIID,
                                            string i_screen)
    {
      // Describes a store step for an item definition. addItemFields appends its six keys after
      // the common block, using the instance id only when the definition is not null.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__STORE_TYPE, i_storeType},
          {EVENT_DATA_KEY__TYPE, i_eventType},
          {EVENT_DATA_KEY__SCREEN, i_screen}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__STORE_FUNNEL, data);
    }

    public static void SendStoreFunnelIAPEvent(string i_storeType,
                                               string i_eventType,
                                               PremiumCurrencyPackDefinition i_packDef,
                                               string i_screen)
    {
      // Forwards with a null transaction id, so events sent through this overload carry no
      // transaction_id key.
      SendStoreFunnelIAPEvent(i_storeType,
                              i_eventType,
                              i_packDef,
                              i_screen,
                              null);
    }

    public static void SendStoreFunnelIAPEvent(string i_storeType,
                                               string i_eventType,
                                               PremiumCurrencyPackDefinition i_packDef,
                                               string i_screen,
                                               string i_transactionId)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__STORE_TYPE, i_storeType},
          {EVENT_DATA_KEY__TYPE, i_eventType},
          {EVENT_DATA_KEY__SCREEN, i_screen}
        };

      // transaction_id is set only when given. Because it uses the indexer, it cannot throw even
      // if the key were already present.
      if (i_transactionId != null)
      {
        data["transaction_id"] = i_transactionId;
      }

      addCommonFields(data);
      // addPackFields fills the item keys from the currency pack instead of from an item
      // definition, so item_id and item_co are not sent.
      addPackFields(data, i_packDef);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__STORE_FUNNEL, data);
    }
    // End Store Funnel Event

    // Start Destroy Event
    public static void SendDestroyItemEvent(string i_level,
                                            MatchObjectDefinition i_objectDef,
                                            long i_itemIID)
    {
      // A destroyed item is reported with its level and the full item field set.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_level}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__DESTROY, data);
    }
    // End Destroy Event

    // Start Discover Event
    public static void SendDiscoverEvent(string i_level,
                                         MatchObjectDefinition i_objectDef,
                                         long i_itemIID)
    {
      // A discovery is reported with the same key set as the destroy event and differs only by
      // event name.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_level}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__DISCOVER, data);
    }
    // End Discover Event


    // Start Chest Event
    public static void SendChestEvent(string i_eventType,
                                      string i_level,
                                      MatchObjectDefinition i_objectDef,
                                      long i_itemIID)
    {
      // The caller's event type and the level go in before the common and item fields.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, i_eventType}, {EVENT_DATA_KEY__LEVEL, i_level}
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CHEST, data);
    }
    // End Chest Event

    // Start Royal Egg Bank Event
    public static void SendEggBankEvent(string i_eventStep, string i_level, MatchObjectDefinition i_objectDef = null, long i_itemIID = -1)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__STEP, i_eventStep}, {EVENT_DATA_KEY__LEVEL, i_level}
        };

      addCommonFields(data);
      // With the default arguments, no definition and an instance id of -1, every item key is sent
      // empty or as "-1".
      addItemFields(data, i_objectDef, i_itemIID);

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ROYAL_EGG_BANK, data);
    }
    // End Royal Egg Bank Event

    // Start Dragon Book Event
    public static void SendDragonBookEvent(System.Collections.Generic.Dictionary<string, int[]> i_dragonBookData)
    {
      var dataMap = new System.Collections.Generic.Dictionary<string, string>();

      // Each dictionary entry is one family. Its int array holds a count per position, and each
      // family becomes one key in the sent map.
      foreach (var familyDataMap in i_dragonBookData)
      {
        System.Collections.Generic.List<string> dragonList = new System.Collections.Generic.List<string>();

        for (int i = 0; i < familyDataMap.Value.Length; i++)
        {
          // Only positive counts are listed, each as position:count.
          if (familyDataMap.Value[i] > 0)
            dragonList.Add(string.Format("{0}:{1}", i, familyDataMap.Value[i]));
        }

        // Families with no positive count are left out entirely. For example, a key k with {0, 3,
        // 0, 1} sends k = "1:3,3:1".
        if (dragonList.Count > 0)
          dataMap[familyDataMap.Key] = string.Join(",", dragonList.ToArray());
      }

      // Family names share the map with the common fields, which are inserted with Add. A family
      // named the same as a common key, such as fps, would therefore throw here.
      addCommonFields(dataMap);

      // The finished map, common fields included, is also written to the Unity console as JSON
      // before tracking.
      UnityEngine.Debug.Log(HSMiniJSON.Json.Serialize(dataMap));

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__DRAGON_BOOK, dataMap);
    }
    // End Dragon Book Event

    public static void SendUseEvent(string i_level,
                                    MatchObjectDefinition i_objectDef,
                                    long i_itemIID, bool isHomeLevel)
    {
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_level},
        };

      addCommonFields(data);
      addItemFields(data, i_objectDef, i_itemIID);
      // As with merges, stamina totals are appended only when the item is used in a home area.
      if (isHomeLevel)
      {
        addStaminaFields(data);
      }

      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__USE, data);
    }

    // Start Challenge Funnel Event
    public static void SendChallengeFunnelEvent(string i_levelName,
                                                string i_step,
                                                float cooldown,
                                                bool optional)
    {
      // The float cooldown is formatted with the current culture and the optional flag is sent as
      // True or False.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__LEVEL, i_levelName},
          {EVENT_DATA_KEY__STEP, i_step},
          {EVENT_DATA_KEY__COOLDOWN, cooldown.ToString()},
          {EVENT_DATA_KEY__OPTIONAL, optional.ToString()}
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CHALLENGE_FUNNEL, data);
    }
    // End Challenge Funnel Event

    // Start Disable Purchase Mode Event
    public static void SendNoPurchaseModeEvent(bool noPurchaseModeOn)
    {
      // The bool chooses enabled or disabled under the state key, so the event reports the new
      // state rather than a toggle.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {
            EVENT_DATA_KEY__STATE,
            noPurchaseModeOn ? EVENT_DATA_VALUE__ENABLED : EVENT_DATA_VALUE__DISABLED
          },
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__DISABLE_PURCHASE_STATE, data);
    }
    // End Disable Purchase Mode Event


    // Start Manual Wake Event
    public static void SendManualWakeEvent(int count, float time)
    {
      // The wake and sleep events share the wake_dragons name and differ by type. Only the wake
      // event carries a duration, a float formatted with the current culture.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, EVENT_DATA_VALUE__WAKE},
          {EVENT_DATA_KEY__DRAGON_COUNT, count.ToString()},
          {EVENT_DATA_KEY__DURATION, time.ToString()},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__WAKE_DRAGONS, data);
    }
    // End Manual Wake Event

    // Start Manual Sleep Event
    public static void SendManualSleepEvent(int count)
    {
      // The sleep event sends the dragon count with type sleep and has no duration key.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__TYPE, EVENT_DATA_VALUE__SLEEP},
          {EVENT_DATA_KEY__DRAGON_COUNT, count.ToString()},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__WAKE_DRAGONS, data);
    }
    // End Manual Sleep Event

    // Start CRM Offer Event
    public static void SendCRMOfferEvent(string step, MDCRMOffer offer, string transactionId = null)
    {
      // The service's current offers are read first. Their Count is used in every case, so
      // GetOffers must not return null.
      System.Collections.Generic.List<MDCRMOffer> offers = LorraVex.GetCRMOfferService().GetOffers();
      int offerCount = offers.Count;
      // The offer type starts from the passed offer, or null when none is given.
      string offerType = offer != null ? offer.OfferType : null;

      int showCount = -1;

      // Only the store_open step replaces the caller's offer. With several offers it becomes
      // multiple_offer with no single offer; with exactly one, that offer is used; with none, the
      // caller's offer stays. A null step throws here.
      if (step.Equals(EVENT_DATA_VALUE__CRM_STORE_OPEN))
      {
        if (offerCount > 1)
        {
          offerType = EVENT_DATA_VALUE__CRM_MULTIPLE_OFFER;
          offer = null;
        }
        else if (offerCount == 1)
        {
          offerType = offers[0].OfferType;
          offer = offers[0];
          // This count is looked up again below, since offer is now set.
          showCount = LorraVex.GetCRMOfferService().GetShowCount(offer.Id);
        }
      }

      if (offer != null)
      {
        // Any offer still set, whether passed in or the single one at store open, gets its show
        // count from the service. Without an offer, showCount stays -1.
        showCount = LorraVex.GetCRMOfferService().GetShowCount(offer.Id);
      }

      // The offer-specific keys are null without an offer. For example, store_open with three
      // offers sends offer_type multiple_offer and number_of_offers 3, with offer_id, name, items,
      // currency, amount, remaining_time and offer_show_count all null.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
            {EVENT_DATA_KEY__OFFER_TYPE, offerType },
            {EVENT_DATA_KEY__CRM_OFFER_ID, offer != null ? offer.Id : null },
            {EVENT_DATA_KEY__CRM_OFFER_NAME, offer != null ? offer.Name : null },
            {EVENT_DATA_KEY__CRM_OFFERED_ITEMS, offer != null ? offer.OfferedItems.Count.ToString() : null },
            {EVENT_DATA_KEY__NUMBER_OF_OFFERS, offerCount.ToString() },
            {EVENT_DATA_KEY__STEP, step},
            {EVENT_DATA_KEY__CURRENCY, offer != null ? offer.Currency : null },
            {EVENT_DATA_KEY__AMOUNT, offer != null ? offer.Price.ToString() : null },
            {EVENT_DATA_KEY__CRM_REMAINING_TIME, offer != null ? offer.RemainingTime.ToString() : null },
            {EVENT_DATA_KEY__TRANSACTION_ID, transactionId },
            {EVENT_DATA_KEY__OFFER_SHOW_COUNT, showCount >= 0 ? showCount.ToString() : null }
      };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CRM_OFFER, data);
    }
    // End CRM Offer Event

    //Start HYPE Event
    public static void SendHypeEvent(string type, string step)
    {
      // The hype type and step are sent as given, for example the HYPE values above.
      var data = new System.Collections.Generic.Dictionary<string, string>()
      {
            {EVENT_DATA_KEY__TYPE, type},
            {EVENT_DATA_KEY__STEP, step},
      };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__VIPER_HYPE, data);
    }
    //End HYPE Event

    public static void SendClaimIAPEvent(string sku, string payload, string transactionId = null)
    {
      // The SKU, payload and transaction id are passed through unchanged. A missing transaction id
      // is sent as a null value, not left out.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__CLAIM_IAP_SKU, sku},
          {EVENT_DATA_KEY__CLAIM_IAP_PAYLOAD, payload},
          {EVENT_DATA_KEY__CLAIM_IAP_TRANSACTION_ID, transactionId},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__CLAIM_IAP, data);
    }

    public static void SendItemListEvent(string payload)
    {
      // The payload key holds the caller's text as given.
      var data = new System.Collections.Generic.Dictionary<string, string>()
        {
          {EVENT_DATA_KEY__ITEM_LIST_PAYLOAD, payload},
        };

      addCommonFields(data);
      LorraVex.GetAnalytics().TrackEvent(EVENT_NAME__ITEM_LIST, data);
    }
    #endregion // API Functions


    #region Common Functions

    public static string GetCurrentScreenId()
    {
      // Maps the current scene to a screen value. A scene without a case returns an empty string.
      switch (Game.Instance.m_currentScene)
      {
        case SceneID.Scene_WorldMap:
          return EVENT_DATA_VALUE__SCREEN_WORLD_MAP;
        case SceneID.APP_LOADER:
          return EVENT_DATA_VALUE__SCREEN_APP_LOADER;
        case SceneID.GAME_LOADER:
          return EVENT_DATA_VALUE__SCREEN_GAME_LOADER;
        case SceneID.SCENE_SWITCH:
          return EVENT_DATA_VALUE__SCREEN_SCENE_SWITCH;
        case SceneID.Scene_Level:
          // The level scene splits into camp and in-game depending on Game.InAHomeArea at call
          // time.
          if (Game.InAHomeArea)
            return EVENT_DATA_VALUE__SCREEN_IN_CAMP;
          return EVENT_DATA_VALUE__SCREEN_IN_GAME;
      }

      return string.Empty;
    }

    private static void addCommonFields(System.Collections.Generic.Dictionary<string, string> i_eventDataMap)
    {
      if (i_eventDataMap == null)
      {
        i_eventDataMap = new System.Collections.Generic.Dictionary<string, string>();
      }

      // Every value is read at call time, so the same event sent twice may carry different stars,
      // currencies, fps and connection type.
      int camp_drg_power = DrawnObject.GetCampDragonPower();
      int camp_quest_stars = Monster.TryGetCampTotalStars();
      int total_stars = LevelDataManager.TotalStarsEarned;
      long timeStamp = System.DateTime.UtcNow.Ticks;
      string fps = GGUtils.GetFramesPerSecond();
      var premiumCurrency = Currencies.GetCurrencyAmount(CurrencyID.Premium);
      var energy = Currencies.GetCurrencyAmount(CurrencyID.Energy);
      var emblems = Currencies.GetCurrencyAmount(CurrencyID.Emblems);
      var stones = Currencies.GetCurrencyAmount(CurrencyID.Stone);

      i_eventDataMap.Add(EVENT_DATA_KEY__DRAGON_POWER, camp_drg_power.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__QUEST_STARS, camp_quest_stars.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__TOTAL_STARS, total_stars.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__TIMESTAMP, timeStamp.ToString());
      // A null or empty frame-rate string is sent as an empty string.
      i_eventDataMap.Add(EVENT_DATA_KEY__FPS, string.IsNullOrEmpty(fps) ? string.Empty : fps);
      // The chalice amount comes from Energy and the gold amount from Emblems, matching the key
      // comments above.
      i_eventDataMap.Add(EVENT_DATA_KEY__CHALICE_AMOUNT, energy.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__GEM_AMOUNT, premiumCurrency.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__GOLD_AMOUNT, emblems.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__STONE_AMOUNT, stones.ToString());
      // The connection type is taken from Unity's current network reachability, mapped to text by
      // GetInternetConnectivty.
      i_eventDataMap.Add(EVENT_DATA_KEY__CONNECTION_TYPE, GetInternetConnectivty(UnityEngine.Application.internetReachability));

      // GetVariantInfo's two variant strings are added as they are; the shown code does not check
      // them for null.
      GGEventManager.EosVariantInfo variantInfo = GGEventManager.GetVariantInfo();
      i_eventDataMap.Add(EVENT_DATA_KEY__EOS_EVENT_MAIN_VARIANT, variantInfo.eventVariant);
      i_eventDataMap.Add(EVENT_DATA_KEY__EOS_EVENT_DATA_VARIANT, variantInfo.dataVariant);
    }

    private static void addPackFields(System.Collections.Generic.Dictionary<string, string> i_eventDataMap, PremiumCurrencyPackDefinition i_packDef)
    {
      if (i_eventDataMap == null)
      {
        i_eventDataMap = new System.Collections.Generic.Dictionary<string, string>();
      }

      // Without a pack, the item name is empty, the level -1 and the family empty.
      string packName = string.Empty;
      int packLevel = -1;
      // The instance id is never set from the pack, so item_iid is always "-1" on pack events.
      long packIID = -1;
      string packFID = string.Empty;

      if (i_packDef != null)
      {
        // Spaces are removed from the pack's debug store name, so "Starter Pack" is sent as
        // "StarterPack". The level is fixed at 0 and the family at PremiumCurrencyPack.
        packName = string.IsNullOrEmpty(i_packDef.DebugAnalyticsStoreItemName) ? string.Empty : i_packDef.DebugAnalyticsStoreItemName.Replace(" ", string.Empty);
        packLevel = 0;
        packFID = "PremiumCurrencyPack";
      }



      // Only four keys are added, with Add, so a map that already has an item key from
      // addItemFields or by hand would throw.
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM, packName);
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_LEVEL, packLevel.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_FAMILY_ID, packFID);
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_INSTANCE_ID, packIID.ToString());
    }

    private static void addItemFields(System.Collections.Generic.Dictionary<string, string> i_eventDataMap, MatchObjectDefinition i_objectDef,
                                      long i_objectIID = -1, string i_objectName = null, string i_objectFID = null)
    {
      if (i_eventDataMap == null)
      {
        i_eventDataMap = new System.Collections.Generic.Dictionary<string, string>();
      }

      // These defaults stay in place when neither a definition nor a name is supplied: empty
      // strings and -1.
      string objectName = string.Empty;
      int objectLevel = -1;
      long objectIID = -1;
      string objectFID = string.Empty;
      string objectId = string.Empty;
      int chainOrder = -1;

      if (i_objectDef != null)
      {
        // Spaces are removed from the English name and chain name, so "Dragon Egg" becomes
        // "DragonEgg". The prefab name is kept as it is.
        objectName = string.IsNullOrEmpty(i_objectDef.EnglishName) ? string.Empty : i_objectDef.EnglishName.Replace(" ", string.Empty);  // Avoid spaces inside names
        objectLevel = i_objectDef.ItemLevel;
        // The caller's instance id is used only together with a definition. A name-only call still
        // sends item_iid as -1.
        objectIID = i_objectIID;
        objectFID = string.IsNullOrEmpty(i_objectDef.EnglishChainName) ? string.Empty : i_objectDef.EnglishChainName.Replace(" ", string.Empty);
        objectId = string.IsNullOrEmpty(i_objectDef.PrefabName) ? string.Empty : i_objectDef.PrefabName;
        chainOrder = i_objectDef.ChainPosition;
      }
      else if (!string.IsNullOrEmpty(i_objectName))
      {
        // Without a definition, a non-empty caller name fills item. The family id is also taken,
        // but only if a name was given and the family is non-empty.
        objectName = i_objectName;
        if (!string.IsNullOrEmpty(i_objectFID))
          objectFID = i_objectFID;
      }

      // All six keys are inserted with Add, so each map can take the item fields once.
      // SendEconEarnEvent later overwrites item_id through the indexer instead.
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM, objectName);
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_LEVEL, objectLevel.ToString());
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_FAMILY_ID, objectFID);
      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_INSTANCE_ID, objectIID.ToString());

      i_eventDataMap.Add(EVENT_DATA_KEY__ITEM_ID, objectId);
      i_eventDataMap.Add(EVENT_DATA_KEY__CHAIN_ORDER, chainOrder.ToString());
    }

    private static string getCurrencyStrValue(CurrencyID i_currency)
    {
      // Life maps to the inline value hearts. Any other currency ID without a case gives an empty
      // string.
      string currency = string.Empty;

      switch (i_currency)
      {
        case CurrencyID.Emblems:
          currency = EVENT_DATA_VALUE__COIN;
          break;
        case CurrencyID.Energy:
          currency = EVENT_DATA_VALUE__ENERGY;
          break;
        case CurrencyID.Premium:
          currency = EVENT_DATA_VALUE__GEM;
          break;
        case CurrencyID.Stone:
          currency = EVENT_DATA_VALUE__STONE;
          break;
        case CurrencyID.Life:
          currency = "hearts";
          break;
        case CurrencyID.Rewarded:
          currency = EVENT_DATA_VALUE__REWARDED;
          break;
      }

      return currency;
    }

    public static void SendDeviceInfoEvent()
    {
      // The device model, graphics, processor and memory details from Unity's SystemInfo are read
      // once per call. Numbers and enums are written with ToString.
      var dict = new System.Collections.Generic.Dictionary<string, string>()
      {
        {"deviceName",UnityEngine.SystemInfo.deviceModel},
        {"graphicsDeviceName",UnityEngine.SystemInfo.graphicsDeviceName},
        {"graphicsDeviceType",UnityEngine.SystemInfo.graphicsDeviceType.ToString()},
        {"graphicsDeviceVendor",UnityEngine.SystemInfo.graphicsDeviceVendor},
        {"graphicsDeviceVersion",UnityEngine.SystemInfo.graphicsDeviceVersion},
        {"graphicsMemorySize",UnityEngine.SystemInfo.graphicsMemorySize.ToString()},
        {"graphicsMultiThreaded",UnityEngine.SystemInfo.graphicsMultiThreaded.ToString()},
        {"graphicsShaderLevel",UnityEngine.SystemInfo.graphicsShaderLevel.ToString()},
        {"processorCount",UnityEngine.SystemInfo.processorCount.ToString()},
        {"processorType",UnityEngine.SystemInfo.processorType},
        {"systemMemorySize",UnityEngine.SystemInfo.systemMemorySize.ToString()},
      };

      // genuine is null when the platform cannot run the check. Otherwise it is True or False.
      dict["genuine"] = UnityEngine.Application.genuineCheckAvailable ? UnityEngine.Application.genuine.ToString() : null;

      addCommonFields(dict);
      LorraVex.GetAnalytics().TrackEvent("device_info", dict);
    }

    public static void SendAndroidPathEvent()
    {
      // Only the persistent data path is sent, under the one-letter key p.
      var dict = new System.Collections.Generic.Dictionary<string, string>()
      {
          {"p", UnityEngine.Application.persistentDataPath}
      };

      // Unlike device_info, this event gets no common fields, so it can be sent before game state
      // is available.
      LorraVex.GetAnalytics().TrackEvent("storage_path", dict);
    }

    private static string GetInternetConnectivty(UnityEngine.NetworkReachability reachability)
    {
      // Anything other than the two reachable cases, including values added to the enum later, is
      // reported as not_connected.
      switch (reachability)
      {
        case UnityEngine.NetworkReachability.ReachableViaLocalAreaNetwork: return "wifi_or_cable_connection";
        case UnityEngine.NetworkReachability.ReachableViaCarrierDataNetwork: return "carrier_data_network_connection";
        case UnityEngine.NetworkReachability.NotReachable: return "not_connected";
        default:
          return "not_connected";
      }
    }

    #endregion // Common Functions
  }
}
