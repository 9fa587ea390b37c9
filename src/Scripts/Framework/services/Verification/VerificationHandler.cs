namespace BrataRen.Framework.Services.Verification {
	/// <summary>
	/// Result of a receipt verification: success, or the error that stopped it.
	/// </summary>
	public delegate void VerificationHandler(bool i_isVerified, VerificationError i_error);
}
