using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Status of a test: PUBLISHED, ABORTED, USERS_RELEASED...
	/// </summary>
	public class GetTestStatusResponse
	{
		[JsonProperty(PropertyName = "testStatus")]
		public string TestStatus;
	}
}
