using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetFriendRequestsRequest : BaseMDGBSRequest
    {
        [JsonIgnore]
        public Action<GetFriendRequestsResponse> SuccessCallback;

        public GetFriendRequestsRequest(Action<GetFriendRequestsResponse> i_successCallback,
                                        Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   SuccessCallback != null;
        }
    }
}
