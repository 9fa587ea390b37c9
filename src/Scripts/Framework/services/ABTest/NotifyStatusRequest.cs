using Newtonsoft.Json;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Tells the A/B test backend whether the user accepted or rejected a test instance.
	/// </summary>
	public class NotifyStatusRequest : GGRESTBaseRequest
	{
		[JsonProperty(PropertyName = "testKey")]
		public string TestKey;

		[JsonProperty(PropertyName = "testInstanceStatus")]
		public string TestInstanceStatus;

		[JsonProperty(PropertyName = "rejectReason")]
		public string RejectReason;

		public NotifyStatusRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_testKey, string i_testInstanceStatus, string i_rejectReason)
		{
			AppID				= i_appID;
			AppVersion			= i_appVersion;
			Platform			= i_platform;
			UserID				= i_userID;
			TestKey				= i_testKey;
			TestInstanceStatus	= i_testInstanceStatus;
			RejectReason		= i_rejectReason;
		}
	}
}
