/*
 * Checks an in-app purchase receipt against a remote endpoint and reports the outcome through a
 * callback. Verify first checks the receipt's required fields, then builds a string dictionary
 * with the overridable GeneratePayload and adds fixed fields. It serialises that dictionary to
 * UTF-8 JSON and posts it to the URL a subclass returns from GetApiUrl. The asynchronous reply
 * becomes success, a client error for transport failures, or a server error built from the parsed
 * VerificationResponse.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.CoroutineController;
using BrataRen.Framework.Http;
using Newtonsoft.Json;
using UnityEngine;

namespace BrataRen.Framework.Services.Verification {

	//Abstract class providing a default implementation to IVerifier
	public abstract class VerifierAbstract : IVerifier {
		private readonly IHttpAdapter _httpAdapter;

		/// <summary>
		/// Timeout handed to the Unity adapter by the coroutine-controller constructor; field
		/// initialisers run before the constructor body, so the value is already set there.
		/// </summary>
		private float VERIFIER_HTTP_TIMEOUT = 15f;

		/// <summary>
		/// Uses the supplied adapter as given, so the timeout field plays no part on this path.
		/// </summary>
		public VerifierAbstract(IHttpAdapter httpAdapter) {
			this._httpAdapter = httpAdapter;
		}

		public VerifierAbstract(ICoroutineController coroutineController) {
			_httpAdapter = new HttpAdapterUnityImpl(coroutineController, VERIFIER_HTTP_TIMEOUT);
		}

		/// <summary>
		/// Returns as soon as the post is scheduled; the callback, when not null, runs later from
		/// the response handler, and each branch calls it at most once, with a null error only on
		/// success.
		/// </summary>
		public void Verify(IReceipt i_receipt, VerificationHandler i_callback, string i_serverRevenueEvent = null) {
			if (!IsReceiptValid(i_receipt)) {
				Debug.Log("[IappVerifier] Receipt is not valid");
				if (i_callback != null) {
					// No request was made, so HttpError.None falls through GenerateClientError to
					// the Unknown error type.
					i_callback(false, GenerateClientError(HttpError.None));
				}
				return;
			}

			var payloadDictionary = GeneratePayload(i_receipt);
			// Dictionary.Add throws if a subclass's GeneratePayload already added an sdkVersion or
			// serverRevenueEvent key.
			payloadDictionary.Add("sdkVersion", "2.2.0");

			if (!string.IsNullOrEmpty(i_serverRevenueEvent)) {
				payloadDictionary.Add("serverRevenueEvent", i_serverRevenueEvent);
			}

			byte[] encodedPayload = EncodePayload(payloadDictionary);
			
			_httpAdapter.Post(GetApiUrl(), encodedPayload,
				(responseAsText, httpError, responseAsBytes, errorPayload, responseHTTPHeader) => {

					if (httpError != HttpError.None) {
						var verificationError = GenerateClientError(httpError);
						Debug.Log("[IappVerifier] Verification got communication error: " + verificationError.message);
						if (i_callback != null) {
							i_callback(false, verificationError);
						}
						return;
					}

					var response = ParseResponse(responseAsText);
					if (response.status == VerificationStatus.Success) {
						Debug.Log("[IappVerifier] Verification successfull.");
						if (i_callback != null) {
							i_callback(true, null);
						}
					} else {
						var verificationError = GenerateServerError(response);
						Debug.Log("[IappVerifier] Verification got server error: " + verificationError.message);
						if (i_callback != null) {
							i_callback(false, verificationError);
						}
					}

				}, false, null);
		}

		/// <summary>
		/// All six fields must be non-empty; a receipt with any null or empty field is rejected
		/// before anything is sent.
		/// </summary>
		protected virtual bool IsReceiptValid(IReceipt receipt) {
			return !string.IsNullOrEmpty(receipt.appId)
					&& !string.IsNullOrEmpty(receipt.appVersion)
					&& !string.IsNullOrEmpty(receipt.bundleId)
					&& !string.IsNullOrEmpty(receipt.productId)
					&& !string.IsNullOrEmpty(receipt.receipt)
					&& !string.IsNullOrEmpty(receipt.userId);
		}

		protected virtual Dictionary<string, string> GeneratePayload(IReceipt receipt) {
			var payloadDict = new Dictionary<string, string>();
			payloadDict.Add("appId", receipt.appId);
			payloadDict.Add("userId", receipt.userId);
			payloadDict.Add("receipt", receipt.receipt);
			payloadDict.Add("bundleId", receipt.bundleId);
			payloadDict.Add("productId", receipt.productId);
			payloadDict.Add("appVersion", receipt.appVersion);

			return payloadDict;
		}
		
		private byte[] EncodePayload(Dictionary<string, string> payloadDictionary) {
			string jsonPayload = JsonConvert.SerializeObject(payloadDictionary);
			return System.Text.Encoding.UTF8.GetBytes(jsonPayload);
		}

		private VerificationError GenerateClientError(HttpError httpError) {
			if (httpError == HttpError.Timeout) {
				return new VerificationError(VerificationErrorType.Timeout, "[IappVerifier] The request has timed out");
			}
			if (httpError == HttpError.Client) {
				return new VerificationError(VerificationErrorType.Http, "[IappVerifier] There was an error in WWW");
			}
			return new VerificationError(VerificationErrorType.Unknown, "[IappVerifier] An unknown happened in client sdk");
		}

		private VerificationError GenerateServerError(VerificationResponse response) {
			return new VerificationError(response.type, response.message);
		}

		/// <summary>
		/// Never returns null: null, empty or malformed text, and a reply with status Error but
		/// type None, all end in the catch and become an Error/Unknown response whose message keeps
		/// the raw text.
		/// </summary>
		protected VerificationResponse ParseResponse(string responseText) {
			VerificationResponse result = null;

			try {
				result = JsonConvert.DeserializeObject<VerificationResponse>(responseText);
				if (result.status == VerificationStatus.Error && result.type == VerificationErrorType.None) {
					throw new ArgumentException("Status is error, but error type is invalid");
				}
			} catch (Exception ex) {
				result = new VerificationResponse(VerificationStatus.Error, VerificationErrorType.Unknown, "[IappVerifier] Invalid json: " + responseText + ", inner ex: " + ex.Message);
			}

			return result;
		}

		/// <summary>
		/// Returns an empty string when the key is absent; the log line is written only when the
		/// key is required.
		/// </summary>
		protected string GetReceiptValue(Dictionary<string, string> dict, string receiptKey, bool optional = false) {
			var result = string.Empty;
			if (!dict.ContainsKey(receiptKey)) {
				if (!optional) {
					Debug.Log("[IappVerifier] '" + receiptKey + "' key does not exists in dictionary.");
				}
			} else {
				result = dict[receiptKey];
			}

			return result;
		}

		public abstract string GetApiUrl();
		public abstract IReceipt createReceiptFromDictionary(Dictionary<string, string> dict);

		private delegate void RequestHandler(bool isSuccessfull, string responseText, VerificationErrorType clientError);
	}
}
