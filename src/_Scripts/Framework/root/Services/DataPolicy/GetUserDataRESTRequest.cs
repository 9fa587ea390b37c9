using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.User
{
    public class GetUserDataRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        public GetUserDataRESTRequest()
        {
        }
    }
}
