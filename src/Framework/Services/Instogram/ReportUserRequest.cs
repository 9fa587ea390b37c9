/*
 * Request for reporting another user, serialized with keys reportedUserId, reportingReasonId,
 * reportingReason and language.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    internal class ReportUserRequest : GGRESTBaseRequest {

        [JsonProperty(PropertyName = "reportedUserId")]
        public string ReportedUserID;

        [JsonProperty(PropertyName = "reportingReasonId")]
        public string ReportingReasonID;

        [JsonProperty(PropertyName = "reportingReason")]
        public string ReportingReason;

        [JsonProperty(PropertyName = "language")]
        public string Language;

        public ReportUserRequest() { }

        /// <summary>
        /// Passes only when the base checks pass and both IDs are non-empty; the free-text reason
        /// and the language may be null.
        /// </summary>
        public override bool Validate() {
            return base.Validate() && !string.IsNullOrEmpty(ReportedUserID) && !string.IsNullOrEmpty(ReportingReasonID);
        }
    }
}
