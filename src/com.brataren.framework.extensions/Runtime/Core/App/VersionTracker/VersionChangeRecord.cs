/*
 * Holds one entry of the version history. Json.NET reads and writes its public fields under the
 * camel-case names below, and saved data depends on those names.
 */
using Newtonsoft.Json;

namespace BrataRen.Framework.Core.App{
    /// <summary>
    /// Record structure to keep track each single version change.
    /// Used by <code>VersionTracker</code> module.
    /// </summary>
    public class VersionChangeRecord{
        /// <summary>
        /// Index starts at 1 for the first tracked record, and each update record takes the
        /// previous record's Index plus 1.
        /// </summary>
        [JsonProperty(PropertyName = "index")]
        public int        Index;
        
        [JsonProperty(PropertyName = "action")]
        public EnumAction Action;
        
        [JsonProperty(PropertyName = "timestamp")]
        public string     Timestamp;
        
        [JsonProperty(PropertyName = "fromVersion")]
        public string     FromVersion;
        
        [JsonProperty(PropertyName = "fromBuildNumber")]
        public int        FromBuildNumber;
        
        [JsonProperty(PropertyName = "toVersion")]
        public string     ToVersion;
        
        [JsonProperty(PropertyName = "toBuildNumber")]
        public int        ToBuildNumber;
        
        public VersionChangeRecord(){
        }
        
        /// <summary>
        /// Gives the same JSON form that is saved, which makes it usable for logging.
        /// </summary>
        public string ToLogString(){
            return JsonConvert.SerializeObject(this);
        }
    }
}
