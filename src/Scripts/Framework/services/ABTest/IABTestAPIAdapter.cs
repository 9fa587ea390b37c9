using System;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// The A/B test backend's calls; each answers with the parsed response and the raw text.
	/// </summary>
	public interface IABTestAPIAdapter
	{
		void Register(RegisterRequest i_request, Action<RegisterResponse, string> i_onSuccess, Action<ErrorResponse, string> i_onError);
		
		void GetTestStatus(GetTestStatusRequest i_request, Action<GetTestStatusResponse, string> i_onSuccess, Action<ErrorResponse, string> i_onError);
		
		void NotifyStatus(NotifyStatusRequest i_request, Action<NotifyStatusResponse, string> i_onSuccess, Action<ErrorResponse, string> i_onError);
	}
}
