using Newtonsoft.Json;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// A test the user has left, with when and in which app version and build it was left.
	/// </summary>
	public class ABTestInstanceHistoryData
	{
		[JsonProperty(PropertyName = "testInstance")]
		public ABTestInstanceData TestInstance;
		
		[JsonProperty(PropertyName = "exitTimestamp")]
		public string ExitTimestamp;
		
		[JsonProperty(PropertyName = "exitAppVersion")]
		public string ExitAppVersion;
		
		[JsonProperty(PropertyName = "exitBuildNumber")]
		public string ExitBuildNumber;
		
		public ABTestInstanceHistoryData()
		{
		}
		
		public ABTestInstanceHistoryData(ABTestInstanceData i_testInstance, string i_exitTimestamp, string i_exitAppVersion, string i_exitBuildNumber)
		{
			TestInstance	= i_testInstance;
			ExitTimestamp	= i_exitTimestamp;
			ExitAppVersion	= i_exitAppVersion;
			ExitBuildNumber	= i_exitBuildNumber;
		}
	}
}
