using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class AddPlayerAsFriendRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDToAddAsFriend")]
        public string GGClientIDToAddAsFriend;

        [JsonIgnore]
        public Action<AddPlayerAsFriendResponse> SuccessCallback;

        public AddPlayerAsFriendRequest(string i_ggClientIDToAddAsFriend,
                                        Action<AddPlayerAsFriendResponse> i_successCallback,
                                        Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDToAddAsFriend = i_ggClientIDToAddAsFriend;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToAddAsFriend) &&
                   SuccessCallback != null;
        }
    }
}
