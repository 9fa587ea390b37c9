using BrataRen.Framework.Core;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    public class VerifyEmailForShowPersonalDataRESTRequest : GGRESTBaseRequest
    {
        [JsonProperty(PropertyName = "language")]
        public string Language;

        [JsonProperty(PropertyName = "email")]
        public string Email;

        [JsonProperty(PropertyName = "emailVerificationCode")]
        public string EmailVerificationCode;

        public VerifyEmailForShowPersonalDataRESTRequest()
        {
        }
    }
}
