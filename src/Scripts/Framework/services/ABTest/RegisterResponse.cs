using BrataRen.Framework.Services.Database;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Answer of the A/B test register call: the test instance the user was assigned, if any.
	/// </summary>
	public class RegisterResponse
	{
		[JsonProperty(PropertyName = "status")]
		public string ResponseStatus;

		[JsonProperty(PropertyName = "testData")]
		public ABTestInstanceData TestData;
	}
}
