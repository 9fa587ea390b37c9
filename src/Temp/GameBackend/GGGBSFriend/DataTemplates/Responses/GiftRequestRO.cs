using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public class GiftRequestRO
    {
        [JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;
        [JsonProperty(PropertyName = "giftID")]
        public string GiftID;
        [JsonProperty(PropertyName = "participantProfileData")]
        public PlayerProfileRO ParticipantPlayerProfile;
    }
}
