using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class DenyConsentRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "locale")]
        public string Locale;

        public DenyConsentRESTRequest()
        {
        }
    }
}
