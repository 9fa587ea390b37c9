/*
 * Supplies the store-specific parts of a receipt verifier, an endpoint string and a Receipt built
 * from a string dictionary, while the base class gets either an HTTP adapter or a coroutine
 * controller.
 */
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;

namespace BrataRen.Framework.Services.Verification
{
	public class AppStoreVerifier : VerifierAbstract
	{
		public AppStoreVerifier(IHttpAdapter httpAdapter) : base(httpAdapter)
		{
		}

		public AppStoreVerifier(ICoroutineController coroutineController) : base(coroutineController)
		{
        
		}

		public override string GetApiUrl()
		{
			return "https://iap.receipt-check.example/android";
		}

		/// <summary>
		/// Reads six keys, so the Receipt's signature keeps its empty-string default.
		/// </summary>
		public override IReceipt createReceiptFromDictionary(Dictionary<string, string> dict)
		{
			return new Receipt
			(
				GetReceiptValue(dict, "appId", false),
				GetReceiptValue(dict, "bundleId", false),
				GetReceiptValue(dict, "appVersion", false),
				GetReceiptValue(dict, "userId", false),
				GetReceiptValue(dict, "productId", false),
				GetReceiptValue(dict, "receipt", false)
			);
		}
	}
}
