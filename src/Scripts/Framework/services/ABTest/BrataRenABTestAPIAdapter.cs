using System;
using System.Text;
using Newtonsoft.Json;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// The A/B test backend over HTTP: each request is posted as JSON, the answer parsed from JSON.
	/// </summary>
	public class BrataRenABTestAPIAdapter : IABTestAPIAdapter
	{
		private const string API_URL = "https://abtest.studio-services.example";
		
		private readonly IHttpAdapter httpAdapter;
		
		public BrataRenABTestAPIAdapter(float i_timeoutSeconds)
		{
			httpAdapter = new HttpAdapterUnityImpl(new CoroutineContollerImpl(), i_timeoutSeconds);
		}
		
		public void Register(RegisterRequest i_request, Action<RegisterResponse, string> i_onSuccess, Action<ErrorResponse, string> i_onError)
		{
			post("/register", i_request, i_onSuccess, i_onError);
		}
		
		public void GetTestStatus(GetTestStatusRequest i_request, Action<GetTestStatusResponse, string> i_onSuccess, Action<ErrorResponse, string> i_onError)
		{
			post("/get-test-status", i_request, i_onSuccess, i_onError);
		}
		
		public void NotifyStatus(NotifyStatusRequest i_request, Action<NotifyStatusResponse, string> i_onSuccess, Action<ErrorResponse, string> i_onError)
		{
			post("/notify-status", i_request, i_onSuccess, i_onError);
		}
		
		private void post<T>(string i_path, object i_request, Action<T, string> i_onSuccess, Action<ErrorResponse, string> i_onError)
		{
			byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(i_request));
			httpAdapter.Post(API_URL + i_path, body, (responseAsText, httpError, responseAsBytes, errorPayload, responseHeaders) =>
			{
				if (httpError == HttpError.None)
				{
					T response = default(T);
					try
					{
						response = JsonConvert.DeserializeObject<T>(responseAsText);
					}
					catch (JsonException e)
					{
						errorPayload = e.Message;
					}
					if (errorPayload == null || response != null)
					{
						i_onSuccess(response, responseAsText);
						return;
					}
				}
				ErrorResponse error = null;
				try
				{
					error = JsonConvert.DeserializeObject<ErrorResponse>(errorPayload ?? string.Empty);
				}
				catch (JsonException)
				{
				}
				i_onError(error ?? new ErrorResponse { ErrorCode = (int)httpError, ErrorMessage = errorPayload }, errorPayload);
			}, false, null);
		}
	}
}
