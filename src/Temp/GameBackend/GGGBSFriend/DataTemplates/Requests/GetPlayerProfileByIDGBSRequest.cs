using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetPlayerProfileByIDGBSRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientID")]
        public string GGClientID;

        [JsonIgnore]
        public Action<GetPlayerProfileByIDGBSResponse> SuccessCallback;

        public GetPlayerProfileByIDGBSRequest(string i_ggClientID,
                                              Action<GetPlayerProfileByIDGBSResponse> i_successCallback,
                                              Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientID = i_ggClientID;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientID) &&
                   SuccessCallback != null;
        }
    }
}
