/*
 * Reply holding a user's state, expiry, reason ID, incident tag and informed flag as read from
 * JSON; the validation string is always empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    internal class UserStateResponse : GGRESTBaseResponse {

        [JsonProperty(PropertyName = "state")]
        public string State;

        [JsonProperty(PropertyName = "expireTimestamp")]
        public long? ExpireTimeStamp;

        [JsonProperty(PropertyName = "reasonId")]
        public string ReasonId;

        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        /// <summary>
        /// A plain bool, so a reply that omits isInformed reads as false.
        /// </summary>
        [JsonProperty(PropertyName = "isInformed")]
        public bool IsInformed;

        public UserStateResponse() { }

        public override string CreateValidationString(string i_sharedS) {
            return string.Empty;
        }

        /// <summary>
        /// Rejects a reply whose state is null or empty.
        /// </summary>
        public override bool Validate() {
            return base.Validate() && !string.IsNullOrEmpty(State);
        }
    }
}
