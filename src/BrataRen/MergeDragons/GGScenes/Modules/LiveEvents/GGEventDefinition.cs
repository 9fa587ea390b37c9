/*
 * Wraps one live event response. It turns Unix-second timestamps into UTC times for teaser, start
 * and end, and builds reward tiers from cumulative score thresholds. At construction it also
 * configures the static GGGachaManager. Most getters read the response's CustomParameters. Icon
 * and teaser paths are built from the production server URL plus an external resource entry; the
 * textures are kept only after a caller stores them with the setters. GetEventProgress maps a
 * currency amount onto the tiers for a progress bar. GetEventState compares a server-corrected
 * clock against teaser, start and end in that order.
 */
using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using I2.Loc;
using UnityEngine;

namespace BrataRen.MergeDragons {
    public class GGEventDefinition {
        private DateTime eventTeaser;
        private DateTime eventStart;
        private DateTime eventEnd;

        private List<GGEventRewardTier> rewardTiers;
        private GGLiveEventResponse liveEventResponse;

        private Texture2D teaserTexture;
        private Texture2D iconTexture;
        private Texture2D _countdownIconTexture;

        /// <summary>
        /// Three hours, passed to GGGachaManager each time a definition is built.
        /// </summary>
        private TimeSpan gachaUnlockPeriod = new TimeSpan(3, 0, 0);

        public GGEventDefinition(GGLiveEventResponse liveEventResponse) {
            // Timestamps count seconds from the Unix epoch in UTC, so a value of 3600 becomes one
            // hour after the epoch.
            eventTeaser = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventResponse.TeaserStartDateTimestamp);
            eventStart = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventResponse.StartDateTimestamp);
            eventEnd = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(liveEventResponse.EndDateTimestamp);

            // This is a static side effect: building a second definition replaces the gacha period
            // and definition set by the first.
            GGGachaManager.SetGachaUnlockPeriod(gachaUnlockPeriod);

            InitRewards(liveEventResponse.RewardData);
            GGGachaManager.SetGachaDefinition(liveEventResponse.GachaData);

            this.liveEventResponse = liveEventResponse;
        }

        /// <summary>
        /// GetAssetBundleNames and GetActionRewards guard this with ?. ; the other getters
        /// dereference it directly.
        /// </summary>
        public GGEventCustomData ggEventCustomData {
            get { return liveEventResponse.CustomParameters; }
        }

        //JSON EXTRACTION FUNCTIONS:
        public string EventName {
            // Localized title for the current I2 language, or an empty string when there is no
            // response.
            get { return (liveEventResponse != null) ? liveEventResponse.GetLocalization("title", LocalizationManager.CurrentLanguageCode) : string.Empty; }
        }

        public string GetID() {
            // Falls back to an empty string, while GetEventName falls back to "UNDEFINED".
            return liveEventResponse?.ID ?? string.Empty;
        }

        public string GetLevelId() {
            return ggEventCustomData.levelName;
        }

        public string GetEventName() {
            return liveEventResponse?.Name ?? "UNDEFINED";
        }

        public int GetOfferNotificationThreshold() {
            return ggEventCustomData.offerNotificationThreshold;
        }

        public int GetShopUnlockThreshold() {
            return ggEventCustomData.shopUnlockThreshold;
        }

        public int GetGachaUnlockThreshold() {
            return ggEventCustomData.gachaUnlockThreshold;
        }

        public int GetGachaProgressUnlockThreshold() {
            return ggEventCustomData.gachaProgressUnlockThreshold;
        }

        public GGEventType GetEventType() {
            return ggEventCustomData.eventType;
        }

        public string GetEventCountdownIconPath() {
            return GetExternalResourcePath("countdown_icon");
        }

        /// <summary>
        /// Stays null until SetEventCountdownIconTexture is called; this class loads no textures.
        /// </summary>
        public Texture2D GetEventCountdownIconTexture() {
            return _countdownIconTexture;
        }

        public void SetEventCountdownIconTexture(Texture2D value) {
            _countdownIconTexture = value;
        }

        public string GetEventButtonIconPath() {
            return GetExternalResourcePath("icon");
        }

        public Texture2D GetEventButtonIconTexture() {
            return iconTexture;
        }

        public void SetEventButtonIconTexture(Texture2D iconTexture) {
            this.iconTexture = iconTexture;
        }

        public string GetEventTimedOfferIconSpriteName() {
            return ggEventCustomData.eventTimedOfferIconSpriteName;
        }

        public string GetEventResourceId() {
            return ggEventCustomData.eventResourceId;
        }

        public string GetEventResourceIconSpriteName() {
            return ggEventCustomData.eventResourceIconSpriteName;
        }

        public string GetEventTeaserPath() {
            return GetExternalResourcePath("teaser");
        }

        /// <summary>
        /// Joins the production server URL and the relative entry for the given key. It returns an
        /// empty string when the response has no entry for the key, so callers can test for empty
        /// before downloading.
        /// </summary>
        private string GetExternalResourcePath(string image) {
            string productionServerUrl = ggEventCustomData.productionServerUrl;
            if (liveEventResponse != null && liveEventResponse.ExternalResources != null && liveEventResponse.ExternalResources.ContainsKey(image)) {
                return productionServerUrl + liveEventResponse.ExternalResources[image];
            }

            return string.Empty;
        }

        public Texture2D GetEventTeaserTexture() {
            return teaserTexture;
        }

        public void SetEventTeaserTexture(Texture2D tex) {
            teaserTexture = tex;
        }

        public string GetEventBackdropSpriteName() {
            return ggEventCustomData.eventBackdropSpriteName;
        }

        public string GetEventBackdropShade() {
            return ggEventCustomData.eventBackdropShade;
        }

        public string GetEventAtlasName() {
            return ggEventCustomData.eventAtlasName;
        }

        /// <summary>
        /// The number of reward tiers, not the highest level index, which is one less.
        /// </summary>
        public int GetMaxLevel() {
            return rewardTiers.Count;
        }

        public DateTime GetEventEndTime() {
            return eventEnd;
        }

        public string[] GetAssetBundleNames() {
            return ggEventCustomData?.assetBundles ?? new string[0];
        }

        /// <summary>
        /// Each Tier value is a cumulative threshold, and the span of a tier is its difference from
        /// the previous threshold. Thresholds 100, 250, 500 give levels 0, 1, 2 with spans 100,
        /// 150, 250. The input order is kept without sorting.
        /// </summary>
        private void InitRewards(LiveEventRewardRO rewardData) {
            List<LiveEventRewardTierRO> tiers = rewardData.Tiers;
            rewardTiers = new List<GGEventRewardTier>();

            int level = 0;
            int prevThreshold = 0;

            foreach (LiveEventRewardTierRO tier in tiers) {
                int pointsInTier = tier.Tier - prevThreshold;
                GGEventRewardTier newTier = new GGEventRewardTier(level, tier.Tier, tier.RewardObjectID, pointsInTier);
                rewardTiers.Add(newTier);

                level++;
                prevThreshold = tier.Tier;
            }
        }

        public Dictionary<int, string> GetCurrencyToPrefabNameDict() {
            return liveEventResponse?.CurrencyToPrefabNameDict ?? new Dictionary<int, string>();
        }

        public List<GGEventRewardTier> GetRewardTiers() {
            return rewardTiers;
        }

        public GGEventRewardTier GetRewardTierAtIndex(int index) {
            // Out-of-range indices, including negatives, return null.
            if (index < 0 || index >= rewardTiers.Count) {
                return null;
            }

            return rewardTiers[index];
        }

        // list of rewardsIds, one per tier
        public string[] GetRewardsIds() {
            // A new array is built on each call, so callers may change it without touching
            // rewardTiers.
            var rewards = new string[rewardTiers.Count];
            for (int i = 0; i < rewardTiers.Count; i++) {
                rewards[i] = rewardTiers[i].rewardId;
            }

            return rewards;
        }

        // list of amount of points per tiers, one element per tier
        public int[] GetRewardTierSegments() {
            int[] segments = new int[rewardTiers.Count];
            for (int i = 0; i < rewardTiers.Count; i++) {
                segments[i] = rewardTiers[i].pointsInTier;
            }

            return segments;
        }
        
        public GGEventActionReward[] GetActionRewards() {
            // May be null when the custom data has no action rewards.
            return ggEventCustomData?.actionRewards;
        }

        /////////////////// CONVENIENT FUNCTIONS FOR UI

        // compute (reward tier - bar start - bar end - current progress within bar - target progress within bar (as float))
        // for a specific number of points
        public GGEventProgress GetEventProgress(int eventCurrency) {
            // Stays null and is returned as null when there are no reward tiers.
            GGEventProgress progress = null;

            // A sentinel with threshold 0, so the first tier's progress is measured from zero.
            GGEventRewardTier prevTier = new GGEventRewardTier(-1, 0, string.Empty, 0);

            foreach (GGEventRewardTier tier in rewardTiers) {
                // Picks the first tier whose threshold is above the currency, or the last tier
                // once it is reached. With thresholds 100, 250, 500, a currency of 180 gives tier
                // 1 with span 150 and progress 80.
                if (eventCurrency < tier.scoreThreshold || tier.level == rewardTiers.Count - 1) {
                    int tierLevel = tier.level;
                    int pointsPrevTier = tier.scoreThreshold - prevTier.scoreThreshold;
                    int progressInTier = eventCurrency - prevTier.scoreThreshold;

                    // This can only happen on the last tier once its threshold is met. For
                    // example, 600 against 500 gives a span of 250 and progress 350, which becomes
                    // level 3 with progress capped at 250.
                    if (progressInTier >= pointsPrevTier) {
                        tierLevel++;
                        progressInTier = pointsPrevTier;
                    }

                    string rewardId = tier.rewardId;
                    progress = new GGEventProgress(tierLevel, pointsPrevTier, progressInTier, rewardId);

                    break;
                }

                prevTier = tier;
            }

            return progress;
        }

        public TimeSpan GetTimeUntilEventTeaeser() {
            DateTime now = DateTime.UtcNow;
            // Shifts the local UTC clock by the timer service's remote-local delta in seconds; a
            // negative result below means the moment has passed.
            now = now.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            return eventTeaser - now;
        }
        
        public TimeSpan GetTimeUntilEventStarts() {
            DateTime now = DateTime.UtcNow;
            now = now.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            return eventStart - now;
        }

        public TimeSpan GetTimeUntilEventEnds() {
            DateTime now = DateTime.UtcNow;
            now = now.AddSeconds(LorraVex.GetTimerService().RemoteLocalTimeDelta);
            return eventEnd - now;
        }

        /// <summary>
        /// The first moment still in the future decides the state. Once the teaser time has passed
        /// with start two hours away, the result is Countdown.
        /// </summary>
        public EventState GetEventState() {
            if (GetTimeUntilEventTeaeser() > TimeSpan.Zero) {
                return EventState.Pending;
            }

            if (GetTimeUntilEventStarts() > TimeSpan.Zero) {
                return EventState.Countdown;
            }

            if (GetTimeUntilEventEnds() > TimeSpan.Zero) {
                return EventState.Live;
            }

            return EventState.Finished;
        }

        public enum EventState {
            Pending,
            Countdown,
            Live,
            Finished,
        }

        /// <summary>
        /// Shows only the two largest non-zero units: 1 day 5 hours 30 minutes shows days 1 and
        /// hours 5, and 45 seconds shows seconds alone. A negative span shows 0 seconds.
        /// </summary>
        public static string FormatTimeSpan(TimeSpan timeSpan) {
            if (timeSpan.Ticks < 0) {
                return string.Format(ScriptLocalization.Script.Time_Second_Plural, 0);
            }
            
            if (timeSpan.Days > 0) {
                return $"{string.Format(ScriptLocalization.Script.Time_Day_Plural, timeSpan.Days)}, {string.Format(ScriptLocalization.Script.Time_Hour_Plural, timeSpan.Hours)}";
            }

            if (timeSpan.Hours > 0) {
                return $"{string.Format(ScriptLocalization.Script.Time_Hour_Plural, timeSpan.Hours)}, {string.Format(ScriptLocalization.Script.Time_Minute_Plural, timeSpan.Minutes)}";
            }

            if (timeSpan.Minutes > 0) {
                return $"{string.Format(ScriptLocalization.Script.Time_Minute_Plural, timeSpan.Minutes)}, {string.Format(ScriptLocalization.Script.Time_Second_Plural, timeSpan.Seconds)}";
            }

            return string.Format(ScriptLocalization.Script.Time_Second_Plural, timeSpan.Seconds);
        }

        /// <summary>
        /// Days are folded into hours, so 1 day 3 hours 20 minutes shows 27 hours and 20 minutes. A
        /// negative span shows 0 seconds.
        /// </summary>
        public static string FormatTimeSpanWithUnits(TimeSpan timeSpan) {
            if (timeSpan.Ticks < 0) {
                return string.Format(ScriptLocalization.Script.Time_Second_Unit, 0);
            }

            if (timeSpan.Hours > 0 || timeSpan.Days > 0) {
                return $"{string.Format(ScriptLocalization.Script.Time_Hour_Unit, timeSpan.Hours + timeSpan.Days * 24)} {string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes)}";
            }

            if (timeSpan.Minutes > 0) {
                return $"{string.Format(ScriptLocalization.Script.Time_Minute_Unit, timeSpan.Minutes)} {string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds)}";
            }

            return string.Format(ScriptLocalization.Script.Time_Second_Unit, timeSpan.Seconds);
        }
        
        public int GetDragonPowerThreshold()
        {
            return ggEventCustomData.dragonPowerThreshold;
        }
        
        public bool HasFinalMissionRewards()
        {
            // A null array gives a null length, and comparing null with 0 is false, so this
            // returns false.
            return ggEventCustomData.finalMissionRewards?.Length > 0;
        }

        public GGEventRewardItem[] GetFinalMissionRewards()
        {
            return ggEventCustomData.finalMissionRewards;
        }

        public GGEventRewardItem[] GetEventOfferItems()
        {
            return ggEventCustomData.offerItems;
        }

        public string GetEventOfferKey()
        {
            // A null or empty key is logged as an error and replaced by "event_offer".
            if (string.IsNullOrEmpty(ggEventCustomData.offerKey))
            {
                Debug.LogError("Event offer Key not specified");
                return "event_offer";
            }

            return ggEventCustomData.offerKey;
        }
    }
}
