using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Body of the A/B test notify-status call: tells whether the user accepted or rejected the test instance.
	/// </summary>
	public class NotifyStatusRequest
	{
		[JsonProperty(PropertyName = "appId")]
		public string AppID;

		[JsonProperty(PropertyName = "appVersion")]
		public string AppVersion;

		[JsonProperty(PropertyName = "platform")]
		public string Platform;

		[JsonProperty(PropertyName = "userId")]
		public string UserID;

		[JsonProperty(PropertyName = "testKey")]
		public string TestKey;

		[JsonProperty(PropertyName = "testInstanceStatus")]
		public string TestInstanceStatus;

		[JsonProperty(PropertyName = "rejectReason")]
		public string RejectReason;

		public NotifyStatusRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_testKey, string i_testInstanceStatus, string i_rejectReason)
		{
			AppID = i_appID;
			AppVersion = i_appVersion;
			Platform = i_platform;
			UserID = i_userID;
			TestKey = i_testKey;
			TestInstanceStatus = i_testInstanceStatus;
			RejectReason = i_rejectReason;
		}
	}
}
