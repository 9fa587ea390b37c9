/*
 * JSON-bound event settings. GGEventCustomData holds the values GGEventDefinition reads, and each
 * action reward pairs a game action with its currency multipliers. Values set by initializers
 * remain when the JSON omits the field.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons {
	using global::BrataRen.MergeDragons.Goals;

    [Newtonsoft.Json.JsonObject]
	[System.Serializable]
	public class GGEventActionReward
	{
		public GameActionTypeID Action;
		public GGeventActionRewardMultiplier[] Multipliers;
	}

	[Newtonsoft.Json.JsonObject]
	[System.Serializable]
	public class GGeventActionRewardMultiplier
	{
		public string PrefabName;
		/// <summary>
		/// ANY unless the JSON names a category.
		/// </summary>
		public CategoryID Category = CategoryID.ANY;
		public RarityID BreedRarity;
		public int Level;
		public int ActionStep;
		public int CurrencyMultiplier;
	}

    [Newtonsoft.Json.JsonObject]
    [System.Serializable]
	public class GGEventCustomData
	{
        public string levelName;
        public int gachaUnlockThreshold;
        public int gachaProgressUnlockThreshold;
        public string eventAtlasName;
        public string eventBackdropSpriteName = string.Empty;
        public string eventBackdropShade; // color hex, eg. 2e2d2d
        /// <summary>
        /// Used when the event data leaves these out: 70 for the shop, 25 for dragon power, and 2
        /// for the offer notification below.
        /// </summary>
        public int shopUnlockThreshold = 70;
        public int dragonPowerThreshold = 25;
        public GGEventType eventType;
        public string eventResourceId = string.Empty;
        public string eventResourceIconSpriteName = string.Empty;
        public string offerKey;
        public string eventTimedOfferIconSpriteName = string.Empty;
        public GGEventRewardItem[] offerItems;
        public int offerNotificationThreshold = 2;
        public GGEventActionReward[] actionRewards;
        public GGEventRewardItem[] finalMissionRewards;
        public string[] assetBundles;
        public string sandboxServerUrl;
        /// <summary>
        /// Prefix joined to external resource entries in GGEventDefinition.GetExternalResourcePath.
        /// </summary>
        public string productionServerUrl;

    }
}
