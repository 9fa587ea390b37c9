using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Body of the A/B test register call: registers the user (new or existing) to a running test.
	/// </summary>
	public class RegisterRequest
	{
		[JsonProperty(PropertyName = "appId")]
		public string AppID;

		[JsonProperty(PropertyName = "appVersion")]
		public string AppVersion;

		[JsonProperty(PropertyName = "platform")]
		public string Platform;

		[JsonProperty(PropertyName = "userId")]
		public string UserID;

		[JsonProperty(PropertyName = "userType")]
		public string UserType;

		public RegisterRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_userType)
		{
			AppID = i_appID;
			AppVersion = i_appVersion;
			Platform = i_platform;
			UserID = i_userID;
			UserType = i_userType;
		}
	}
}
