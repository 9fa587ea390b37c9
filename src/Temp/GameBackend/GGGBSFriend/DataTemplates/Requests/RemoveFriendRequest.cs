using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class RemoveFriendRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDToRemove")]
        public string GGClientIDToRemove;

        [JsonIgnore]
        public Action<RemoveFriendResponse> SuccessCallback;

        public RemoveFriendRequest(string i_ggClientIDToRemove,
                                   Action<RemoveFriendResponse> i_successCallback,
                                   Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDToRemove = i_ggClientIDToRemove;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToRemove) &&
                   SuccessCallback != null;
        }
    }
}
