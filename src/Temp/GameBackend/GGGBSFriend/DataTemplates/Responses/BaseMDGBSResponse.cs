/*
 * Declares status, type and timestamp fields in an abstract base, then adds one small subclass per
 * call with whatever payload that call returns, each payload bound to its JSON key. Several
 * subclasses add nothing and expose only the shared fields. Every single-profile response maps a
 * PlayerProfileRO under the profileData key.
 */
using Newtonsoft.Json;

namespace BrataRen.MergeDragons
{
    public abstract class BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "status")]
        public string Status;
        [JsonProperty(PropertyName = "type")]
        public string Type;
        /// <summary>
        /// Read as a long. Its unit and epoch are not interpreted by this class.
        /// </summary>
        [JsonProperty(PropertyName = "responseTimestamp")]
        public long ResponseTimestamp;

        /// <summary>
        /// Protected, so only subclasses create instances. Newtonsoft.Json builds them through each
        /// subclass's implicit public constructor.
        /// </summary>
        protected BaseMDGBSResponse()
        {
        }
    }

    public class AddPlayerAsFriendResponse : BaseMDGBSResponse { }

    public class BlockPlayerResponse : BaseMDGBSResponse { }

    public class EnableSocialModuleForPlayerResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }

    public class GetPlayerCampDataResponse : BaseMDGBSResponse
    {
        /// <summary>
        /// Both save blobs are kept as raw strings and are not parsed by this class.
        /// </summary>
        [JsonProperty(PropertyName = "playerHomeSaveData")]
        public string PlayerHomeSaveData;
        [JsonProperty(PropertyName = "playerMonstersSaveData")]
        public string PlayerMonstersSaveData;
    }

    public class GetPlayerProfileByIDGBSResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }

    public class GetPlayerProfileByIDListGBSResponse : BaseMDGBSResponse
    {
        /// <summary>
        /// Uses profileDataList rather than profileData and holds a list. As with any field here,
        /// it stays null if its key is absent from the JSON.
        /// </summary>
        [JsonProperty(PropertyName = "profileDataList")]
        public System.Collections.Generic.List<PlayerProfileRO> PlayerProfiles;
    }

    public class GetPlayerProfileByTagGBSResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }

    public class RemoveFriendResponse : BaseMDGBSResponse { }

    public class SendFriendRequestResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "friendRequestData")]
        public SendFriendRequestRO SendFriendRequest;
    }

    public class SendGiftResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "giftRequestKey")]
        public string GiftRequestKey;
    }

    public class UnblockPlayerResponse : BaseMDGBSResponse { }

    public class UpdatePlayerMetaProfileResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }

    public class UpdatePlayerProfileCampDataResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }

    public class UpdatePlayerProfileCampNameResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }

    public class UpdatePlayerProfilePictureURLResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "profileData")]
        public PlayerProfileRO PlayerProfile;
    }
}
