using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class SendFriendRequestRO
    {
        [JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;
        [JsonProperty(PropertyName = "source")]
        public string Source;
        [JsonProperty(PropertyName = "status")]
        public int Status;
    }
}
