using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetGiftListsRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "includeReceivedGifts")]
        public bool IncludeReceivedGifts;
        [JsonProperty(PropertyName = "includeSentGifts")]
        public bool IncludeSentGifts;

        [JsonIgnore]
        public Action<GetGiftListsResponse> SuccessCallback;

        public GetGiftListsRequest(bool i_includeReceivedGifts,
                                   bool i_includeSentGifts,
                                   Action<GetGiftListsResponse> i_successCallback,
                                   Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            IncludeReceivedGifts = i_includeReceivedGifts;
            IncludeSentGifts = i_includeSentGifts;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   SuccessCallback != null;
        }
    }
}
