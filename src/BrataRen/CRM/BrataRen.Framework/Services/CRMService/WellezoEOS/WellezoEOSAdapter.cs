using System;
using System.Text;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.ABTest;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Request;
using BrataRen.Framework.Services.CRMService.WellezoEOS.Response;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.CRMService.WellezoEOS
{
    /// <summary>
    /// Client of the Wellezo EOS (experiments and offers) backend. Its address is the setting WELLEZO_EOS_URL, else the
    /// framework's backend setting (GGEnvironment); an assignments call is POST {url}/eos/v{version}/apps/{appID}/assignments.
    /// </summary>
    public class WellezoEOSAdapter
    {
        private readonly string appID;
        private readonly string apiVersion;
        private readonly string environment;
        private readonly IHttpAdapterAsync httpAdapter;
        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(WellezoEOSAdapter), false);

        public WellezoEOSAdapter(string i_appID, string i_apiVersion, string i_environment, float i_timeoutSeconds)
        {
            appID = i_appID;
            apiVersion = i_apiVersion;
            environment = i_environment;
            httpAdapter = new HttpAdapterAsyncImpl(i_timeoutSeconds, true);
        }

        public string GetCurrentEnvironment()
        {
            return string.IsNullOrEmpty(environment) ? GGApp.Environment : environment;
        }

        public async void GetAssignments(string i_requestID, string i_zid, EOSGetAssignmetsRequest i_request,
                                         Action<string, EOSGetAssignmentsResponse, string> i_onSuccess,
                                         Action<string, ErrorResponse, string> i_onError)
        {
            string url = getEndpoint() + "/eos/v" + apiVersion + "/apps/" + appID + "/assignments";
            string body = JsonConvert.SerializeObject(new
            {
                requestId = i_requestID,
                zid = i_zid,
                environment = GetCurrentEnvironment(),
                attributes = i_request.Attributes,
                assignments = i_request.Assignments
            });
            logger.Info("GetAssignments --> " + url + "\n" + body);

            string raw = null;
            try
            {
                var response = await httpAdapter.Post(url, Encoding.UTF8.GetBytes(body));
                raw = await response.Content.ReadAsStringAsync();
                if (!response.IsSuccessStatusCode)
                {
                    i_onError?.Invoke(i_requestID, new ErrorResponse { ErrorCode = (int)response.StatusCode, ErrorMessage = response.ReasonPhrase }, raw);
                    return;
                }
            }
            catch (Exception e)
            {
                logger.Warning("GetAssignments failed: " + e.Message);
                i_onError?.Invoke(i_requestID, new ErrorResponse { ErrorCode = -1, ErrorMessage = e.Message }, raw);
                return;
            }

            EOSGetAssignmentsResponse assignments;
            try
            {
                assignments = JsonConvert.DeserializeObject<EOSGetAssignmentsResponse>(raw);
            }
            catch (JsonException e)
            {
                i_onError?.Invoke(i_requestID, new ErrorResponse { ErrorCode = -2, ErrorMessage = e.Message }, raw);
                return;
            }

            logger.Info("GetAssignments <-- " + raw);
            i_onSuccess?.Invoke(i_requestID, assignments, raw);
        }

        private static string getEndpoint()
        {
            string url = System.Environment.GetEnvironmentVariable("WELLEZO_EOS_URL")
                         ?? System.Environment.GetEnvironmentVariable(GGEnvironment.BACKEND_URL_SETTING)
                         ?? GGEnvironment.DEFAULT_BACKEND_URL;
            return url.TrimEnd('/');
        }
    }
}
