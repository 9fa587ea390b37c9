using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class ActiveFriendRequestRO
    {
        [JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;
        [JsonProperty(PropertyName = "requesterProfileData")]
        public PlayerProfileRO RequesterPlayerProfile;
        [JsonProperty(PropertyName = "friendSource")]
        public string FriendSource;
        [JsonProperty(PropertyName = "requestStatus")]
        public int RequestStatus;
    }
}
