using Newtonsoft.Json;
using BrataRen.Framework.Core;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Asks the A/B test backend for the status of a test.
	/// </summary>
	public class GetTestStatusRequest : GGRESTBaseRequest
	{
		[JsonProperty(PropertyName = "testKey")]
		public string TestKey;
		
		public GetTestStatusRequest(string i_appID, string i_appVersion, string i_platform, string i_userID, string i_testKey)
		{
			AppID		= i_appID;
			AppVersion	= i_appVersion;
			Platform	= i_platform;
			UserID		= i_userID;
			TestKey		= i_testKey;
		}
	}
}
