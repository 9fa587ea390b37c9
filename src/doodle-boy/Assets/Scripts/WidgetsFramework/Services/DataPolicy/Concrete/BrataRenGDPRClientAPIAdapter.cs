using System;
using System.Text;
using BrataRen.Framework.Core;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using BrataRen.Framework.Services.User;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// The data policy backend over HTTP: each request gets its header hash (signed with the context's
    /// HashSecretCode), is posted as JSON, and its answer is parsed from JSON.
    /// </summary>
    public class BrataRenGDPRClientAPIAdapter : IGDPRClientAPIAdapter
    {
        private const string API_URL = "https://gdpr.studio-services.example";
        private const float HTTP_TIMEOUT_SECONDS = 15f;

        private readonly IHttpAdapter httpAdapter = new HttpAdapterUnityImpl(new CoroutineContollerImpl(), HTTP_TIMEOUT_SECONDS);

        public void AcceptToS(AcceptToSRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<GGRESTBaseResponse>("/tos/accept", i_request, i_onSuccess, i_onError);
        }

        public void AcceptConsent(AcceptConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<GGRESTBaseResponse>("/consent/accept", i_request, i_onSuccess, i_onError);
        }

        public void DenyConsent(DenyConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<GGRESTBaseResponse>("/consent/deny", i_request, i_onSuccess, i_onError);
        }

        public void ShowPersonalDataRequest(ShowPersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<ShowPersonalDataRequestRESTResponse>("/personal-data/show", i_request, i_onSuccess, i_onError);
        }

        public void VerifyEmailForShowPersonalData(VerifyEmailForShowPersonalDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<VerifyEmailForShowPersonalDataRESTResponse>("/personal-data/verify-email", i_request, i_onSuccess, i_onError);
        }

        public void GetUserData(GetUserDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<GetUserDataRESTResponse>("/user/data", i_request, i_onSuccess, i_onError);
        }

        public void DeletePersonalDataRequest(DeletePersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError)
        {
            post<GGRESTBaseResponse>("/personal-data/delete", i_request, i_onSuccess, i_onError);
        }

        // T is the response's type; GGRESTBaseResponse itself for calls that answer with no body of their own.
        private void post<T>(string i_path, GGRESTBaseRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError) where T : GGRESTBaseResponse
        {
            object secret = Context.Context.GetInstance().GetData("GDPRClientService", "HashSecretCode");
            string raw = string.Join("-", i_request.AppID, i_request.AppVersion, i_request.Platform, i_request.RequestTimestamp, i_request.SDKVersion, i_request.UserID, secret);
            i_request.Header = Convert.ToBase64String(Encoding.UTF8.GetBytes(MD5Tool.CalculateMD5Hash(raw)));

            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(i_request));
            httpAdapter.Post(API_URL + i_path, body, (responseAsText, httpError, responseAsBytes, errorPayload, responseHeaders) =>
            {
                if (httpError != HttpError.None)
                {
                    i_onError(null, errorPayload);
                    return;
                }
                T response = null;
                if (typeof(T) != typeof(GGRESTBaseResponse))
                {
                    try
                    {
                        response = JsonConvert.DeserializeObject<T>(responseAsText);
                    }
                    catch (JsonException e)
                    {
                        i_onError(null, e.Message);
                        return;
                    }
                }
                i_onSuccess(response, responseAsText);
            }, false, null);
        }
    }
}
