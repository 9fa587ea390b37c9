using Newtonsoft.Json;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Registers the user (new or existing) to a running test of the A/B test backend.
	/// </summary>
	public class RegisterRequest : GGRESTBaseRequest
	{
		[JsonProperty(PropertyName = "userType")]
		public string UserType;

		public RegisterRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_userType)
		{
			AppID		= i_appID;
			AppVersion	= i_appVersion;
			Platform	= i_platform;
			UserID		= i_userID;
			UserType	= i_userType;
		}
	}
}
