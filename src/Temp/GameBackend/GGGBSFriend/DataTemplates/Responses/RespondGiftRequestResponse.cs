/*
 * Carries one gift key and its response type, the same two fields the single gift-response request
 * sends.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class RespondGiftRequestResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "giftKey")]
        public string GiftKey;
        [JsonProperty(PropertyName = "responseType")]
        public int ResponseType;
    }
}
