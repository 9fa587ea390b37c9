using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace BrataRen.Framework.Services.Instogram {
	// Instogram adapter class
	internal class InstogramAdapter: IInstogramAdapter {

		/// <summary>
		/// Http adapter object for making the calling.
		/// </summary>
		private readonly IHttpAdapterAsync httpAdapter;

		//Logger instance
		private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(InstogramAdapter), false);
		
		/// <summary>
		/// Default Constructor.
		/// </summary>
		public InstogramAdapter()
		{
			httpAdapter = new HttpAdapterAsyncImpl( 
				InstogramServiceConsts.Config.USER_HTTP_TIME_OUT_LIMIT_SECOND, true
			);
		}
		   
		// SubmitReportAsync
		public async Task<ReportUserResponse> SubmitReportAsync(ReportUserRequest i_request) {
			// Any failure in this block, including a non-success status or a bad response body,
			// surfaces as INSTOGRAM_REQUEST_ERROR carrying only the inner message. The original
			// exception type and stack trace are not passed on.
			try {

				// commit our header hash
				i_request.Header = this.createHeaderHash(
					i_request.AppID,
					i_request.AppVersion,
					i_request.Platform,
					i_request.RequestTimestamp.ToString(),
					i_request.SDKVersion,
					i_request.UserID
				);
				
				// json serlize our whole request object then lets convert it into byte array.
				var jsonSerializedRequest = JsonConvert.SerializeObject(i_request);
				// The header hash was assigned before serialization so that it travels inside the
				// JSON body. Moving that assignment after this line would send the request without
				// it.
				var jsonSerializedRequestAsByteArray = Encoding.UTF8.GetBytes(jsonSerializedRequest);

				// build the url then log our payload request
				var apiUrl = getAPIEndpoint() + "/user/report";
				// The endpoint is null outside production and staging, so there this URL is only
				// the path.
				logger.Info(
					"SubmitReportAsync --> Created request: " + 
					"\nURL:" + apiUrl + "\n" +
					"--- ReportUserRequest ---\n\t " +
					jsonSerializedRequest
				);
				
				// prepare our http request and take the response from it
				var postResponse = await this.httpAdapter.Post(
					apiUrl,
					jsonSerializedRequestAsByteArray
				);
				
				// Throws an HttpRequestException if EnsureSuccessStatusCode fails
				postResponse.EnsureSuccessStatusCode();

				// take the serialized json string
				var serilaziedJsonResponse = await postResponse.Content.ReadAsStringAsync();
				
				// Finally, json serialized success response
				var userReportResponse = JsonConvert.DeserializeObject<ReportUserResponse>(serilaziedJsonResponse); 
				
				// Log our response
				logger.Info(
					"SubmitReportAsync --> Response: \n" +
					"--- BaseResponse ---\n\t " +
					userReportResponse
				);
				
				return userReportResponse;

			} catch(Exception requestException) {
				// Callers must catch the framework exception here, not HttpRequestException or a
				// JsonException.
				throw GGExceptionHelper.CreateException(
					EGGGeneralException.INSTOGRAM_SERVICE__INSTOGRAM_REQUEST_ERROR,
					requestException.Message
				);
			}
		}
		
		// GetUserStateAsync
		public async Task<UserStateResponse> GetUserStateAsync(UserStateRequest i_request) {
			// Any failure in this block surfaces as INSTOGRAM_REQUEST_ERROR with only the inner
			// message.
			try {

				// commit our header hash
				i_request.Header = this.createHeaderHash(
					i_request.AppID,
					i_request.AppVersion,
					i_request.Platform,
					i_request.RequestTimestamp.ToString(),
					i_request.SDKVersion,
					i_request.UserID
				);
				
				// json serlize our whole request object then lets convert it into byte array.
				var jsonSerializedRequest = JsonConvert.SerializeObject(i_request);
				// The header was set before serialization so that it is part of the posted JSON.
				var jsonSerializedRequestAsByteArray = Encoding.UTF8.GetBytes(jsonSerializedRequest);

				// build the url then log our payload request
				var apiUrl = getAPIEndpoint() + "/user/get-state";
				logger.Info(
					"GetUserStateAsync --> Created request: " + 
					"\nURL:" + apiUrl + "\n" +
					"--- UserStateRequest ---\n\t " +
					jsonSerializedRequest
				);
				
				// prepare our http request and take the response from it
				var postResponse = await this.httpAdapter.Post(
					apiUrl,
					jsonSerializedRequestAsByteArray
				);
				
				// Throws an HttpRequestException if EnsureSuccessStatusCode fails
				postResponse.EnsureSuccessStatusCode();

				// take the serialized json string
				var serilaziedJsonResponse = await postResponse.Content.ReadAsStringAsync();
				
				// Finally, json serialized success response
				var userStateResponse = JsonConvert.DeserializeObject<UserStateResponse>(serilaziedJsonResponse);
				
				// Log our response
				logger.Info(
					"GetUserStateAsync --> Response: \n" +
					"--- UserStateResponse ---\n\t " +
					userStateResponse
				);
				
				return userStateResponse;

			} catch(Exception requestException) {
				throw GGExceptionHelper.CreateException(
					EGGGeneralException.INSTOGRAM_SERVICE__INSTOGRAM_REQUEST_ERROR,
					requestException.Message
				);
			}
		}

		// SetUserInformedAsync
		public async Task<UserInformedResponse> SetUserInformedAsync(UserInformedRequest i_request) {
			// Any failure in this block surfaces as INSTOGRAM_REQUEST_ERROR with only the inner
			// message.
			try {

				// commit our header hash
				i_request.Header = this.createHeaderHash(
					i_request.AppID,
					i_request.AppVersion,
					i_request.Platform,
					i_request.RequestTimestamp.ToString(),
					i_request.SDKVersion,
					i_request.UserID
				);
				
				// json serlize our whole request object then lets convert it into byte array.
				var jsonSerializedRequest = JsonConvert.SerializeObject(i_request);
				// The header was set before serialization so that it is part of the posted JSON.
				var jsonSerializedRequestAsByteArray = Encoding.UTF8.GetBytes(jsonSerializedRequest);

				// build the url then log our payload request
				var apiUrl = getAPIEndpoint() + "/user/informed";
				logger.Info(
					"SetUserInformedAsync --> Created request: " + 
					"\nURL:" + apiUrl + "\n" +
					"--- UserInformedRequest ---\n\t " +
					jsonSerializedRequest
				);
				
				// prepare our http request and take the response from it
				var postResponse = await this.httpAdapter.Post(
					apiUrl,
					jsonSerializedRequestAsByteArray
				);
				
				// Throws an HttpRequestException if EnsureSuccessStatusCode fails
				postResponse.EnsureSuccessStatusCode();

				// take the serialized json string
				var serilaziedJsonResponse = await postResponse.Content.ReadAsStringAsync();
				
				// Finally, json serlized success response
				var userInformedResponse = JsonConvert.DeserializeObject<UserInformedResponse>(serilaziedJsonResponse);
				
				// Log our response
				logger.Info(
					"SetUserInformedAsync --> Response: \n" +
					"--- UserInformedResponse ---\n\t " +
					userInformedResponse
				);
				
				return userInformedResponse;

			} catch(Exception requestException) {
				throw GGExceptionHelper.CreateException(
					EGGGeneralException.INSTOGRAM_SERVICE__INSTOGRAM_REQUEST_ERROR,
					requestException.Message
				);
			}
		}

		// createHeaderHash()
		private string createHeaderHash(params string[] i_params) {
			// Returns null when there are no parameters, and the request header is then left null.
			string okayResult = null;

			if (i_params != null && i_params.Length > 0) {
				StringBuilder sb = new StringBuilder();
				// Order matters because each value is followed by a dash and the key comes last.
				// For example, ("a", "b") gives "a-b-" plus SECRET_KEY. A null value adds nothing
				// but still gets its dash.
				foreach(string param in i_params) {
					sb.Append(param).Append("-");
				}

				sb.Append(InstogramServiceConsts.Config.SECRET_KEY);
				string rawHaderConstructed = sb.ToString();

				string md5HeaderConstructed = MD5Tool.CalculateMD5Hash(rawHaderConstructed);
				// The text returned by MD5Tool is UTF-8 encoded and then Base64 encoded, so the
				// result is Base64 of that text and not of the raw digest bytes.
				string base64MD5HeaderConstructed = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(md5HeaderConstructed));

				okayResult = base64MD5HeaderConstructed;

				logger.Info(
					"Created REQUEST header hash: \n" +
					"\t--- md5HeaderConstructed: \"" + md5HeaderConstructed + "\"\n" +
					"\t--- base64MD5HeaderConstructed: \"" + base64MD5HeaderConstructed + "\""
				);
			}

			return okayResult;
		}

		// validateAPIResponse()
		private bool validateAPIResponse(GGRESTBaseResponse i_successResponse) {
			// This returns false for a null response, a failed Validate(), an empty Header or an
			// empty validation string.
			bool okayResult = false;
			if (i_successResponse != null && 
				i_successResponse.Validate() && 
				!string.IsNullOrEmpty(i_successResponse.Header))
			{
				string serializedPropertiesValuesString = i_successResponse.CreateValidationString(InstogramServiceConsts.Config.SECRET_KEY);
				if (!string.IsNullOrEmpty(serializedPropertiesValuesString)) {
					string md5HeaderReconstructed = MD5Tool.CalculateMD5Hash(serializedPropertiesValuesString);
					// This must apply the same MD5-then-Base64-of-text steps as createHeaderHash,
					// or equal inputs will never match.
					string base64MD5HeaderReconstructed = System.Convert.ToBase64String(Encoding.UTF8.GetBytes(md5HeaderReconstructed));
					logger.Info(
						"--- i_successResponse.Header: \"" + i_successResponse.Header + "\"\n" +
						"--- md5HeaderReconstructed: \"" + md5HeaderReconstructed + "\"\n" +
						"--- base64MD5HeaderReconstructed: \"" + base64MD5HeaderReconstructed + "\""
					);

					// The comparison is exact and ordinal, so case and padding must match.
					if (base64MD5HeaderReconstructed == i_successResponse.Header) {
						okayResult = true;
					}
				}
			}
			return okayResult;
		}

		// getAPIEndpoint()
		private static string getAPIEndpoint() {
			string apiEndpoint = null;
			// Only production and staging map to a host. Unknown, development, test and any
			// unlisted value give null.
			switch(GGApp.Environment) {
				case GGEnvironment.UNKNWON: {
					apiEndpoint = null;
					break;
				}
				case GGEnvironment.DEVELOPMENT: 
				case GGEnvironment.TEST: {
					apiEndpoint = null;
					break;
				}
				case GGEnvironment.PRODUCTION: 
				case GGEnvironment.STAGING: {
					apiEndpoint = "https://reports-api.example";
					break;
				}
			}
			return apiEndpoint;
		}
	}
}
