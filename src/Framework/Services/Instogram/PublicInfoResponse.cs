/*
 * Carries the module and version strings of a public-info reply, mapped from JSON keys "module"
 * and "version"; its validation string is always empty.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    internal class PublicInfoResponse : GGRESTBaseResponse {

        [JsonProperty(PropertyName = "module")]
        public string Module;

        [JsonProperty(PropertyName = "version")]
        public string Version;

        public PublicInfoResponse() { }

        public override string CreateValidationString(string i_sharedS) {
            return string.Empty;
        }
    }
}
