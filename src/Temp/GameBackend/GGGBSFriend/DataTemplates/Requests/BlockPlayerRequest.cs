using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class BlockPlayerRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDToBlock")]
        public string GGClientIDToBlock;

        [JsonIgnore]
        public Action<BlockPlayerResponse> SuccessCallback;

        public BlockPlayerRequest(string i_ggClientIDToBlock,
                                  Action<BlockPlayerResponse> i_successCallback,
                                  Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDToBlock = i_ggClientIDToBlock;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToBlock) &&
                   SuccessCallback != null;
        }
    }
}
