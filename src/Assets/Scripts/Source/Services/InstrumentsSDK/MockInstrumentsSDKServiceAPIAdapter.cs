using System.Net.Http;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    /// <summary>
    /// Mock Instruments SDK Service Adapter returning a fixed IP address
    /// </summary>
    internal class MockInstrumentsSDKServiceAPIAdapter : IInstrumentsSDKServiceAPIAdapter
    {

        /// <summary>
        /// Has no await, so it completes synchronously without network access and always reports
        /// the same address.
        /// </summary>
        public async Task<GetPublicIPRESTResponse> GetPublicIP()
        {
            var response = new GetPublicIPRESTResponse();
            response.IPAddress = "0.0.0.0";
            return response;
        }
        
    }
}
