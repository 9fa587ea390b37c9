using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace BrataRen.MergeDragons
{
    public class GetPlayerProfileByIDListGBSRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDList")]
        public List<string> GGClientIDList;

        [JsonIgnore]
        public Action<GetPlayerProfileByIDListGBSResponse> SuccessCallback;

        public GetPlayerProfileByIDListGBSRequest(List<string> i_ggClientIDList,
                                                  Action<GetPlayerProfileByIDListGBSResponse> i_successCallback,
                                                  Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDList = i_ggClientIDList;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   GGClientIDList != null && GGClientIDList.Count > 0 &&
                   SuccessCallback != null;
        }
    }
}
