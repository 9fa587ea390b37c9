using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class RespondFriendRequestRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "requestKey")]
        public string RequestKey;
        [JsonProperty(PropertyName = "responseType")]
        public int ResponseType;

        [JsonIgnore]
        public Action<RespondFriendRequestResponse> SuccessCallback;

        public RespondFriendRequestRequest(string i_requestKey,
                                           int i_responseType,
                                           Action<RespondFriendRequestResponse> i_successCallback,
                                           Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            RequestKey = i_requestKey;
            ResponseType = i_responseType;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(RequestKey) &&
                   (ResponseType >= 0) &&
                   SuccessCallback != null;
        }
    }
}
