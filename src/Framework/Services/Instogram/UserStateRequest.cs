/*
 * Request for a user's state whose only added field is the language, sent under the key language.
 */
using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Instogram {

    internal class UserStateRequest : GGRESTBaseRequest {

        [JsonProperty(PropertyName = "language")]
        public string Language;

        public UserStateRequest() { }
    }
}
