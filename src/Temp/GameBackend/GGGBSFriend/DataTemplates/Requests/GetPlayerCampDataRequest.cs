using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class GetPlayerCampDataRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientID")]
        public string GGClientID;

        [JsonIgnore]
        public Action<GetPlayerCampDataResponse> SuccessCallback;

        public GetPlayerCampDataRequest(string i_ggClientID,
                                        Action<GetPlayerCampDataResponse> i_successCallback,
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
