using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class EnableSocialModuleForPlayerRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "requesterGGClientID")]
        public string RequesterGGClientID;

        [JsonIgnore]
        public Action<EnableSocialModuleForPlayerResponse> SuccessCallback;

        public EnableSocialModuleForPlayerRequest(Action<EnableSocialModuleForPlayerResponse> i_successCallback,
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
