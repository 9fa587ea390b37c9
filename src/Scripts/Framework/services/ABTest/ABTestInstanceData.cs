using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Database
{
	/// <summary>
	/// The A/B test a user is in: the test, its variant and the variant's data, and when it was registered.
	/// </summary>
	public class ABTestInstanceData
	{
		[JsonProperty(PropertyName = "testKey")]
		public string TestKey { get; set; }
		
		[JsonProperty(PropertyName = "testSlug")]
		public string TestSlug { get; set; }
		
		[JsonProperty(PropertyName = "variantKey")]
		public string VariantKey { get; set; }
		
		[JsonProperty(PropertyName = "variantData")]
		public Dictionary<string, object> VariantData { get; set; }
		
		[JsonProperty(PropertyName = "testInstanceStatus")]
		public string TestInstanceStatus { get; set; }
		
		[JsonProperty(PropertyName = "registerTimestamp")]
		public string RegisterTimestamp { get; set; }
		
		[JsonProperty(PropertyName = "registerAppVersion")]
		public string RegisterAppVersion { get; set; }
		
		[JsonProperty(PropertyName = "registerBuildNumber")]
		public string RegisterBuildNumber { get; set; }
		
		[JsonIgnore]
		public Dictionary<string, object> VariandDataAsDict
		{
			get { return VariantData; }
		}
		
		public ABTestInstanceData Clone()
		{
			ABTestInstanceData clone = (ABTestInstanceData)MemberwiseClone();
			clone.VariantData = VariantData == null ? null : new Dictionary<string, object>(VariantData);
			return clone;
		}
	}
}
