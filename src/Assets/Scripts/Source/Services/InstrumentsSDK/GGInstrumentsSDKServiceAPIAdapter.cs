/*
 * Fetches the caller's public IP address from a remote service and returns it as a
 * GetPublicIPRESTResponse. GetPublicIP builds the URL from getAPIEndpoint, which picks a base
 * address from the current app environment. It then sends a GET through the async HTTP adapter
 * created in the constructor, checks the status, and deserializes the JSON body. Any failure that
 * is not exactly a GGException is wrapped as an INTERNAL_ERROR GGException.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using BrataRen.Framework.Http;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Core;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    /// <summary>
    /// Instruments SDK Service Adapter concrete implementation
    /// </summary>
    internal class GGInstrumentsSDKServiceAPIAdapter : IInstrumentsSDKServiceAPIAdapter
    {

        private readonly IHttpAdapterAsync httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(GGInstrumentsSDKServiceAPIAdapter), false);

        public GGInstrumentsSDKServiceAPIAdapter()
        {
            httpAdapter = new HttpAdapterAsyncImpl(5.0f, true);
        }

        public async Task<GetPublicIPRESTResponse> GetPublicIP()
        {
            GetPublicIPRESTResponse response = null;
            try
            {
                
                // When getAPIEndpoint returns null, string concatenation treats it as empty, so
                // the endpoint becomes just "/ip".
                string endpoint = getAPIEndpoint() + "/ip";
                
                var httpResponse = await httpAdapter.Get(endpoint);
                
                // A non-success status throws here, and the catch below turns it into an
                // INTERNAL_ERROR.
                httpResponse.EnsureSuccessStatusCode();

                var responseString = await httpResponse.Content.ReadAsStringAsync();
                response = JsonConvert.DeserializeObject<GetPublicIPRESTResponse>(responseString);
            }
            catch (Exception e)
            {
                // The check compares exact types, so subclasses of GGException are wrapped rather
                // than rethrown.
                if (e.GetType() == typeof(GGException))
                    throw;
                throw GGExceptionHelper.CreateException(GGErrorCodes.INTERNAL_ERROR, e);
            }

            return response;
        }

        private static string getAPIEndpoint()
        {
            string endpoint = null;
            // Only STAGING and PRODUCTION yield an address; UNKNWON, DEVELOPMENT, TEST and any
            // other value give null.
            switch (GGApp.Environment)
            {
                case GGEnvironment.UNKNWON:
                    endpoint = null;
                    break;
                case GGEnvironment.STAGING:
                case GGEnvironment.PRODUCTION:
                    endpoint = "https://instruments.studio-services.example";
                    break;
                case GGEnvironment.DEVELOPMENT:
                case GGEnvironment.TEST:
                default:
                    endpoint = null;
                    break;
            }
            return endpoint;
        }
        
    }
}
