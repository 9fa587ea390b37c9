/*
 * Pairs a gift key with a response type, and both are serialized under fixed JSON names. Validate
 * requires the base checks to pass, a non-empty key and a response type of zero or more.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class RespondGiftRequestRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "giftKey")]
        public string GiftKey;
        [JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        [JsonIgnore]
        public Action<RespondGiftRequestResponse> SuccessCallback;

        /// <summary>
        /// Passes null where the public constructor passes the error callback, and leaves every
        /// field at its default.
        /// </summary>
        private RespondGiftRequestRequest() : base(null)
        {
        }

        public RespondGiftRequestRequest(string i_giftKey,
                                         int i_responseType,
                                         Action<RespondGiftRequestResponse> i_successCallback,
                                         Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GiftKey = i_giftKey;
            ResponseType = i_responseType;
            SuccessCallback = i_successCallback;
        }

        /// <summary>
        /// SuccessCallback is not checked here, so a request with no success handler still
        /// validates.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GiftKey) &&
                   (ResponseType >= 0);
        }
    }
}
