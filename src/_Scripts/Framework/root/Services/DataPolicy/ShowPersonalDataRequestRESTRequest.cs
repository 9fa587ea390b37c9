using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class ShowPersonalDataRequestRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        public ShowPersonalDataRequestRESTRequest()
        {
        }
    }
}
