/*
 * Read-only Json.NET converter mapping a status string to VerificationStatus.
 */
using System;
using Newtonsoft.Json;

namespace BrataRen.Framework.Services.Verification {
	internal class VerificationStatusConverter : JsonConverter {
		const string STATUS_OK = "OK";
		const string STATUS_ERROR = "ERROR";

		public override bool CanWrite {
			get { return false; }
		}

		public override bool CanConvert(Type objectType) {
			return objectType == typeof(VerificationStatus);
		}

		public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) {
			string value = reader.Value as string;
			// Only the exact string OK counts as success; "ok", null, a number or any other value
			// gives Error, so a malformed reply reads as a failure.
			if (value == STATUS_OK) {
				return VerificationStatus.Ok;
			} else {
				return VerificationStatus.Error;
			}
		}

		public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) {
			throw new System.NotSupportedException();
		}
	}
}
