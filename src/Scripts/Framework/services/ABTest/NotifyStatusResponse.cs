using Newtonsoft.Json;

namespace BrataRen.Framework.Services.ABTest
{
	/// <summary>
	/// Answer of the A/B test notify-status call.
	/// </summary>
	public class NotifyStatusResponse
	{
		[JsonProperty(PropertyName = "status")]
		public string ResponseStatus;

		[JsonProperty(PropertyName = "testKey")]
		public string TestKey;

		[JsonProperty(PropertyName = "testInstanceStatus")]
		public string TestInstanceStatus;
	}
}
