using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class AcceptToSRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        public AcceptToSRESTRequest()
        {
        }
    }
}
