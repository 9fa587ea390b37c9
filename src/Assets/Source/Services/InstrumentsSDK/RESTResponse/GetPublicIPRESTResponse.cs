/*
 * JSON model of the public IP reply, where the "ipAddress" field fills IPAddress.
 * CreateValidationString joins the base timestamp, the address and the supplied shared string with
 * hyphens.
 */
using BrataRen.Framework.Core;
using System.Text;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    /// <summary>
    /// Encapsulates the response of the Public IP REST request
    /// </summary>
    public class GetPublicIPRESTResponse : BrataRen.Framework.Core.GGRESTBaseResponse
    {
        [JsonProperty(PropertyName = "ipAddress")]
        public string IPAddress ;

        public GetPublicIPRESTResponse() : base() { }

        public override string CreateValidationString(string i_sharedS)
        {
            StringBuilder validationBuilder = new StringBuilder();
            validationBuilder.Append(base.ResponseTimestamp)
                                .Append("-")
                                .Append(IPAddress)
                                .Append("-")
                                .Append(i_sharedS);
            return validationBuilder.ToString();
        }
    }
}
