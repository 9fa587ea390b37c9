using System.Collections.Generic;
using BrataRen.Framework.Services.Verification;

namespace BrataRen.Framework.CoroutineController {
	/// <summary>
	/// Verifies a purchase receipt with the store's verification backend.
	/// </summary>
	public interface IVerifier {
		void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_serverRevenueEvent = null);

		string GetApiUrl();

		IReceipt createReceiptFromDictionary(Dictionary<string, string> dict);
	}
}
