/*
 * Holds three lists of FriendPlayerProfileRO for active, hidden and blocked entries. Each list is
 * filled from its own JSON key and stays null when that key is missing.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GetFriendListsResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "activeFriendsList")]
        public List<FriendPlayerProfileRO> ActiveFriendsList;
        [JsonProperty(PropertyName = "hiddenFriendsList")]
        public List<FriendPlayerProfileRO> HiddenFriendsList;
        [JsonProperty(PropertyName = "blockedPlayersList")]
        public List<FriendPlayerProfileRO> BlockedPlayersList;
    }
}
