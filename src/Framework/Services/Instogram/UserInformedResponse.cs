/*
 * Reply to marking a user as informed, giving the incident tag, the previous and new state and an
 * optional expiry; its validation string is always empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {
    internal class UserInformedResponse : GGRESTBaseResponse {

        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        [JsonProperty(PropertyName = "previousState")]
        public string PreviousState;

        [JsonProperty(PropertyName = "newState")]
        public string NewState;

        /// <summary>
        /// Nullable, so a reply without expireTimestamp leaves it null rather than 0.
        /// </summary>
        [JsonProperty(PropertyName = "expireTimestamp")]
        public long? ExpireTimeStamp;

        public UserInformedResponse() { }

        public override string CreateValidationString(string i_sharedS) {
            return string.Empty;
        }

        public override bool Validate() {
            return base.Validate() && !string.IsNullOrEmpty(NewState);
        }
    }
}
