/*
 * Carries a response type for answering gift requests in bulk; only responseType goes into the
 * JSON body, and Validate accepts the request when the base checks pass and the type is zero or
 * more.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class RespondGiftRequestBulkRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        /// <summary>
        /// Kept out of the JSON. Validate does not check this field, so a null callback still
        /// passes.
        /// </summary>
        [JsonIgnore]
        public Action<RespondGiftRequestBulkResponse> SuccessCallback;

        public RespondGiftRequestBulkRequest(int i_responseType,
                                             Action<RespondGiftRequestBulkResponse> i_successCallback,
                                             Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            ResponseType = i_responseType;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   (ResponseType >= 0);
        }
    }
}
