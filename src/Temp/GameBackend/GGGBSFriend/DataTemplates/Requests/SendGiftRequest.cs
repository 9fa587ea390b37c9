/*
 * Carries the recipient client ID and the gift ID as JSON fields. Validate requires the base
 * checks to pass, both strings to be non-empty and a success callback to be set.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class SendGiftRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDToSendGift")]
        public string GGClientIDToSendGift;
        [JsonProperty(PropertyName = "giftID")]
        public string GiftID;

        /// <summary>
        /// Ignored by the serializer, so the callback never appears in the request body.
        /// </summary>
        [JsonIgnore]
        public Action<SendGiftResponse> SuccessCallback;

        private SendGiftRequest() : base(null)
        {
        }

        public SendGiftRequest(string i_ggClientIDToSendGift,
                               string i_giftID,
                               Action<SendGiftResponse> i_successCallback,
                               Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDToSendGift = i_ggClientIDToSendGift;
            GiftID = i_giftID;
            SuccessCallback = i_successCallback;
        }

        /// <summary>
        /// Example: an empty GiftID or a null callback makes this return false, whatever the base
        /// check says.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToSendGift) &&
                   !string.IsNullOrEmpty(GiftID) &&
                   SuccessCallback != null;
        }
    }
}
