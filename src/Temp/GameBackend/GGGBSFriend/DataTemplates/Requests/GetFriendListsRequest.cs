using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetFriendListsRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "includeActiveFriends")]
        public bool IncludeActiveFriends;
        [JsonProperty(PropertyName = "includeHiddenFriends")]
        public bool IncludeHiddenFriends;
        [JsonProperty(PropertyName = "includeBlockedPlayers")]
        public bool IncludeBlockedPlayers;

        [JsonIgnore]
        public Action<GetFriendListsResponse> SuccessCallback;

        public GetFriendListsRequest(bool i_includeActiveFriends,
                                     bool i_includeHiddenFriends,
                                     bool i_includeBlockedPlayers,
                                     Action<GetFriendListsResponse> i_successCallback,
                                     Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            IncludeActiveFriends = i_includeActiveFriends;
            IncludeHiddenFriends = i_includeHiddenFriends;
            IncludeBlockedPlayers = i_includeBlockedPlayers;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   SuccessCallback != null;
        }
    }
}
