using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class DeletePersonalDataRequestRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        public DeletePersonalDataRequestRESTRequest()
        {
        }
    }
}
