using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetRandomFriendSuggestionsRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "count")]
        public int Count;

        [JsonIgnore]
        public Action<GetRandomFriendSuggestionsResponse> SuccessCallback;

        public GetRandomFriendSuggestionsRequest(int i_count,
                                                 Action<GetRandomFriendSuggestionsResponse> i_successCallback,
                                                 Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            Count = i_count;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   (Count > 0) &&
                   SuccessCallback != null;
        }
    }
}
