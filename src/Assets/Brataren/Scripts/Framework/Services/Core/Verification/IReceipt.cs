namespace BrataRen.Framework.Services.Verification {
	/// <summary>
	/// A store receipt sent to the verification server with the app and user it belongs to.
	/// </summary>
	public interface IReceipt {
		string appId { get; set; }
		string bundleId { get; set; }
		string appVersion { get; set; }
		string userId { get; set; }
		string productId { get; set; }
		string receipt { get; set; }
	}
}
