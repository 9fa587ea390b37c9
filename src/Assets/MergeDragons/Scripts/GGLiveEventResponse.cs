/*
 * Holds the description of one live event: identity, platform and app targeting, teaser, start and
 * end timestamps, reward and gacha data, a currency-to-prefab map, external resources,
 * localizations and custom data. The parameterless constructor leaves every property at its
 * default so that the properties can be set one by one. GetLocalization reads a translated string
 * by key and then by language.
 */
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GGLiveEventResponse
    {
        public GGLiveEventResponse()
        {
        }

        /// <summary>
        /// The timestamps arrive in start, end, teaser order, which differs from the order of the
        /// properties below. The last four parameters default to null, so ExternalResources,
        /// Localizations, CustomData and CustomParameters stay null unless passed.
        /// </summary>
        public GGLiveEventResponse(string i_id, string i_name, string i_description, bool i_isActive, 
                    string i_platform, string i_appId, string i_minAppVersion, long i_startDateTimstamp, 
                    long i_endDateTimestamp, long i_teaserStartDateTimestamp, LiveEventRewardRO i_rewardData,
                    LiveEventGachaRO i_gachaData, Dictionary<int, string> i_currencyToPrefabNameDict, 
                    Dictionary<string, string> i_externalResources = null,
                    Dictionary<string, Dictionary<string, string>> i_localizations = null, string i_customData = null,
                    GGEventCustomData i_customParameters = null)
        {
            ID = i_id;
            Name = i_name;
            Description = i_description;
            IsActive = i_isActive;
            Platform = i_platform;
            AppId = i_appId;
            MinAppVersion = i_minAppVersion;
            TeaserStartDateTimestamp = i_teaserStartDateTimestamp;
            StartDateTimestamp = i_startDateTimstamp;
            EndDateTimestamp = i_endDateTimestamp;
            RewardData = i_rewardData;
            GachaData = i_gachaData;
            CurrencyToPrefabNameDict = i_currencyToPrefabNameDict;
            ExternalResources = i_externalResources;
            Localizations = i_localizations;
            CustomData = i_customData;
            CustomParameters = i_customParameters;
        }

        public string ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public bool IsActive { get; set; }
        public string Platform { get; set; }
        public string AppId { get; set; }
        public string MinAppVersion { get; set; }
        public long TeaserStartDateTimestamp { get; set; }
        public long StartDateTimestamp { get; set; }
        public long EndDateTimestamp { get; set; }
        public LiveEventRewardRO RewardData { get; set; }
        public LiveEventGachaRO GachaData { get; set; }
        public Dictionary<int, string> CurrencyToPrefabNameDict {get;set;}
        public Dictionary<string, string> ExternalResources { get; set; }
        public Dictionary<string, Dictionary<string, string>> Localizations { get; set; }
        public string CustomData { get; set; }
        public GGEventCustomData CustomParameters { get; set; }

        /// <summary>
        /// Looks up Localizations[key][lang]. It returns an empty string when the map is null or
        /// when either the key or the language is absent, so callers get an empty string rather
        /// than an exception.
        /// </summary>
        public string GetLocalization(string key, string lang)
        {
            if (Localizations == null)
            {
                return string.Empty;
            }

            if (!Localizations.ContainsKey(key))
            {
                return string.Empty;
            }

            if (!Localizations[key].ContainsKey(lang))
            {
                return string.Empty;
            }

            return Localizations[key][lang];
        }
    }
}
