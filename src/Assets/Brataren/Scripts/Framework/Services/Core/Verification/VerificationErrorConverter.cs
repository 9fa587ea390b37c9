/*
 * Json.NET converter that reads a server error code string into VerificationErrorType through a
 * fixed lookup table and falls back to Unknown; CanWrite is false, so serialization uses the
 * default handling instead of WriteJson.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification {
	internal class VerificationErrorConverter : JsonConverter {
		/// <summary>
		/// Keys match exactly and case-sensitively; "ERROR" and any unlisted code both end up as
		/// Unknown.
		/// </summary>
		static Dictionary<string, VerificationErrorType> errorMap = new Dictionary<string, VerificationErrorType>() {
			{"ERROR", VerificationErrorType.Unknown },
			{"SERVER_ERROR", VerificationErrorType.Server },
			{"SERVICE_ERROR", VerificationErrorType.Service },
			{"INVALID_RECEIPT", VerificationErrorType.InvalidReceipt },
			{"WRONG_BUNDLE_ID", VerificationErrorType.WrongBundleId },
			{"WRONG_PRODUCT_ID", VerificationErrorType.WrongProductId }
		};

		public override bool CanWrite {
			get { return false; }
		}

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(VerificationErrorType);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			// A non-string token such as a number or null yields null here and takes the Unknown
			// branch, so 404 gives Unknown.
			string value = reader.Value as string;
			VerificationErrorType code; 
			if (value != null && errorMap.TryGetValue(value, out code) ) {
				return code;
			} else {
				return VerificationErrorType.Unknown;
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			throw new System.NotSupportedException();
		}
	}
}
