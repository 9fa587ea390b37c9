/*
 * Adds one field to the shared ones, the requestKey string.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class RespondFriendRequestResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;
    }
}
