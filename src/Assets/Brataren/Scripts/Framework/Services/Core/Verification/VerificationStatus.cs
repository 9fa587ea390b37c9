namespace BrataRen.Framework.Services.Verification {
	/// <summary>
	/// Status of a receipt verification response: "OK" reads as Ok, which is the success status.
	/// </summary>
	public enum VerificationStatus {
		Error,
		Ok,
		Success = Ok
	}
}
