using BrataRen.MergeDragons;

public class SyncData_Player : GGSyncObject
{
	/// <summary>
	/// Values are implicit ints used as stored keys, so reordering or removing members shifts every
	/// later key.
	/// </summary>
	public enum Keys
	{
		ShowingInfoBar,				// bool, obsolete
		ScrollLockActive,			// bool
		OptOutFromAnalytics,		// bool
		GuidCounter,				// int
		CapEmblems,					// int
		CapStone,					// int
		CapPremium,					// int
		CapEnergy,					// int
		Emblems,					// int
		Stone,						// int
		Premium,					// int
		Energy,						// int
		SaveDataNextEnergyTimestamp,// UInt64
		EarnedAdditionalConcurrentHarvesters,	// string

		MostRecentHomeId,			// string
		UnlockedAnyCamps,			// bool
		WasSavedInLevel,			// bool
		SavedInLevelId,				// ulong

		PermaCostIncs,				// SyncData_PermaCostIncs Object

		PurpleStarManagerData,		// SyncData_PurpleStarManager
		DailyQuestData,				// SyncData_DailyQuests
		NotificationsPermissionAsked1,      // NotificationManager::Permission, bool
		NotificationsPermissionAsked2,      // NotificationManager::Permission, bool
		SpawnedStarGoals,           // SyncData_ConditionValue[]
		PurchasedAlarmIds,          // string[]
		TotalSleepReduction,        // Int
		EventCurrencyValue,         // Int
		TimeOfLastFreeGacha,        // UInt64
		StartedEvents,              // EventData[]
		TimeOfEventEnd,             // UInt64
		TimeOfLastDailyChest,       // UInt64
		TotalDailyChestsReceived,   // Int
		VictoryChestsInventory,     // SyncData_ChestList
		EventsData,                 // EventsSyncData
		HasReceivedFreeTimeBoost,   // Bool

		CapLife,
		Life,
		SaveDataNextLifeTimestamp,

		/// <summary>
		/// The explicit 44 leaves 38 to 43 unassigned. More than six new members above this line
		/// would reuse 44 and later values.
		/// </summary>
		CampMergeRequiresOverlap = 44, // we've moved beyond these settings, so some people actually saved them, so now... Are they of any use?
		CampAllowChainReactions, // too chicken to delete the keys

		/// <summary>
		/// Counting resumes after CampAllowChainReactions (45), so this is 46.
		/// </summary>
		DragonWakingTimestamp,
		TotalDragonActions,

		SocialDragonClaimed,

		InvitesSent, // total invites sent since game installed or the date at invite_reset_timestamp
		InviteResetTimestamp,
		GiftsSent, // total gifts sent since game installed or the date at gifts_reset_timestamp
		GiftResetTimestamp,
		FindFriendsResetTimestamp,
		CachedFindFriendsIds,
		ShopSaveData,
	}

	public const string KEY_IS_NEW_USER = "is_new_user";
	public const string KEY_SPAWN_POINT = "spawn_point";

	public SyncData_Player()
	{
	}

	public SyncData_Player( GGSyncObject copyObj ) : base( copyObj )
	{
	}
}
