/*
 * Pairs a list of gift keys with a single response type, matching the bulk request's responseType
 * field.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class RespondGiftRequestBulkResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "giftKeys")]
        public List<string> GiftKeys;
        [JsonProperty(PropertyName = "responseType")]
        public int ResponseType;
    }
}
