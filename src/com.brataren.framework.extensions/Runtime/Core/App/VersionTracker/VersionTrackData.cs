/*
 * Holds the whole saved tracking state. CurrentIndex equals the Index of the newest record in
 * VersionChangeHistory.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core.App{
    /// <summary>
    /// Model for version tracking data.
    /// Used by <code>VersionTracker</code> module.
    /// </summary>
    public class VersionTrackData{
        [JsonProperty(PropertyName = "versionChangeHistory")]
        public List<VersionChangeRecord> VersionChangeHistory;

        /// <summary>
        /// The tracker compares this field with the running app version to decide whether a change
        /// happened.
        /// </summary>
        [JsonProperty(PropertyName = "lastTrackedVersion")]
        public string                    LastTrackedVersion;
        
        [JsonProperty(PropertyName = "lastTrackedBuildNumber")]
        public int LastTrackedBuildNumber;
        
        [JsonProperty(PropertyName = "currentIndex")]
        public int                       CurrentIndex;

        public VersionTrackData(){
        }

        /// <summary>
        /// Serializes the full history.
        /// </summary>
        public string ToLogString(){
            return JsonConvert.SerializeObject(this);
        }
    }
}
