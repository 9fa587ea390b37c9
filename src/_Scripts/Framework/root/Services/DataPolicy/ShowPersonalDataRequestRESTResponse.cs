/*
 * Carries a REST reply with a userdata dictionary deserialized from JSON. Validate accepts it only
 * when the base check passes and six named keys are present. CreateValidationString builds a
 * dash-joined string from those values, the timestamp and a shared string passed in by the caller.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Text;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class ShowPersonalDataRequestRESTResponse : GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "userdata")]
        public Dictionary<string, object> userdata;

        #region public methods

        public ShowPersonalDataRequestRESTResponse()
        {
        }

        public override string CreateValidationString(string i_sharedS)
        {
            // Without any userdata entries there is nothing to join, so the method returns null.
            if (userdata != null && userdata.Count > 0)
            {
                StringBuilder l_sb = new StringBuilder();
                // Order is appId, appVersion, language, platform, timestamp, sdkVersion, userId,
                // then the shared string. A missing key here raises KeyNotFoundException.
                l_sb.Append(userdata["appId"]).Append("-").Append(userdata["appVersion"]).Append("-").Append(userdata["language"]).Append("-")
                    .Append(userdata["platform"]).Append("-").Append(ResponseTimestamp).Append("-").Append(userdata["sdkVersion"]).Append("-")
                    .Append(userdata["userId"]).Append("-").Append(i_sharedS);
                return l_sb.ToString();
            }
            return null;
        }

        public override bool Validate()
        {
            // Requires a non-empty dictionary holding all six keys used when building the
            // validation string.
            return base.Validate() &&
                userdata != null && userdata.Count > 0 && userdata.ContainsKey("appId") && userdata.ContainsKey("appVersion")
                && userdata.ContainsKey("language") && userdata.ContainsKey("platform") && userdata.ContainsKey("sdkVersion")
                && userdata.ContainsKey("userId");
        }

        #endregion
    }
}
