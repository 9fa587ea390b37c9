/*
 * Gives active friend requests as ActiveFriendRequestRO objects, but gives sent ones only as a
 * list of ID strings.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GetFriendRequestsResponse : BaseMDGBSResponse
    {
        [JsonProperty(PropertyName = "activeFriendRequestsList")]
        public List<ActiveFriendRequestRO> ActiveFriendRequestsList;
        [JsonProperty(PropertyName = "activeSentFriendRequestsIDList")]
        public List<string> ActiveSentFriendRequestsIDList;
    }
}
