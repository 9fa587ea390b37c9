/*
 * Keeps separate lists for sent and received gifts. Both use GiftRequestRO, so one type describes
 * a gift from either side.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GetGiftListsResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "sentGiftsList")]
        public List<GiftRequestRO> SentGiftsList;
        [JsonProperty(PropertyName = "receivedGiftsList")]
        public List<GiftRequestRO> ReceivedGiftsList;
    }
}
