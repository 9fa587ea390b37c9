/*
 * Request carrying an incident tag under JSON key incidentTag; Validate fails when the tag is null
 * or empty or the base checks fail.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    internal class UserInformedRequest : GGRESTBaseRequest {

        [JsonProperty(PropertyName = "incidentTag")]
        public string IncidentTag;

        public UserInformedRequest() { }

        public override bool Validate() {
            return base.Validate() && !string.IsNullOrEmpty(IncidentTag);
        }
    }
}
