using System;
using Newtonsoft.Json;

namespace BrataRen.Framework.Core
{
    /// <summary>
    /// The fields every REST request of the framework carries, stamped with the time it was made.
    /// </summary>
    public class GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "appId")]
        public string AppID;

        [JsonProperty(PropertyName = "appVersion")]
        public string AppVersion;

        [JsonProperty(PropertyName = "platform")]
        public string Platform;

        [JsonProperty(PropertyName = "sdkVersion")]
        public string SDKVersion;

        [JsonProperty(PropertyName = "userId")]
        public string UserID;

        [JsonProperty(PropertyName = "requestTimestamp")]
        public long RequestTimestamp;

        [JsonProperty(PropertyName = "header")]
        public string Header;

        public GGRESTBaseRequest()
        {
            RequestTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
        }

        public virtual bool Validate()
        {
            return !string.IsNullOrEmpty(AppID) && !string.IsNullOrEmpty(AppVersion) && !string.IsNullOrEmpty(Platform) && !string.IsNullOrEmpty(UserID);
        }
    }
}
