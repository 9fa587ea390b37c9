using Newtonsoft.Json;

/// <summary>
/// The error a backend call answered with.
/// </summary>
public class ErrorResponse
{
	[JsonProperty(PropertyName = "errorCode")]
	public int ErrorCode;
	
	[JsonProperty(PropertyName = "errorMessage")]
	public string ErrorMessage;
}
