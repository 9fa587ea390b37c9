using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetPlayerProfileByTagGBSRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "playerTag")]
        public string PlayerTag;

        [JsonIgnore]
        public Action<GetPlayerProfileByTagGBSResponse> SuccessCallback;

        public GetPlayerProfileByTagGBSRequest(string i_playerTag,
                                               Action<GetPlayerProfileByTagGBSResponse> i_successCallback,
                                               Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            PlayerTag = i_playerTag;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(PlayerTag) &&
                   SuccessCallback != null;
        }
    }
}
