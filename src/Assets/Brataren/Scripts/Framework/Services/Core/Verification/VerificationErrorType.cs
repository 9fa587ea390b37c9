namespace BrataRen.Framework.Services.Verification {
	public enum VerificationErrorType {
		None,
		Unknown,
		Timeout,
		Http,
		Server,
		Service,
		InvalidReceipt,
		WrongBundleId,
		WrongProductId
	}
}
