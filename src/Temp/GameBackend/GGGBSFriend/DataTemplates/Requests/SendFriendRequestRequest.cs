/*
 * Names a client ID to add as a friend and the source of the request. Both strings are serialized
 * and the callback is not. Validate accepts the request only when the base checks pass, both
 * strings are non-empty and a success callback is set.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class SendFriendRequestRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDToAddAsFriend")]
        public string GGClientIDToAddAsFriend;
        [JsonProperty(PropertyName = "friendSource")]
        public string FriendSource;

        [JsonIgnore]
        public Action<SendFriendRequestResponse> SuccessCallback;

        /// <summary>
        /// Passes null for the error callback and leaves both strings null, so Validate returns
        /// false for an instance built here until its fields are assigned.
        /// </summary>
        private SendFriendRequestRequest() : base(null)
        {
        }

        public SendFriendRequestRequest(string i_ggClientIDToAddAsFriend,
                                        string i_friendSource,
                                        Action<SendFriendRequestResponse> i_successCallback,
                                        Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDToAddAsFriend = i_ggClientIDToAddAsFriend;
            FriendSource = i_friendSource;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToAddAsFriend) &&
                   !string.IsNullOrEmpty(FriendSource) &&
                   SuccessCallback != null;
        }
    }
}
