using System;
using BrataRen.Framework.Core;
using BrataRen.Framework.Services.User;

namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// The data policy backend's calls. Each answers with the parsed response (null where the call has
    /// no response body of its own) and the raw text.
    /// </summary>
    public interface IGDPRClientAPIAdapter
    {
        void AcceptToS(AcceptToSRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);

        void AcceptConsent(AcceptConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);

        void DenyConsent(DenyConsentRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);

        void ShowPersonalDataRequest(ShowPersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);

        void VerifyEmailForShowPersonalData(VerifyEmailForShowPersonalDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);

        void GetUserData(GetUserDataRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);

        void DeletePersonalDataRequest(DeletePersonalDataRequestRESTRequest i_request, Action<GGRESTBaseResponse, string> i_onSuccess, Action<GGRESTBaseResponse, string> i_onError);
    }
}
