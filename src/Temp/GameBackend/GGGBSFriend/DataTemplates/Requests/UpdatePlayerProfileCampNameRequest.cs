/*
 * Has one serialized string, the camp name. Validate requires the base checks to pass, a non-empty
 * name and a success callback.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class UpdatePlayerProfileCampNameRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "campName")]
        public string CampName;

        [JsonIgnore]
        public Action<UpdatePlayerProfileCampNameResponse> SuccessCallback;

        /// <summary>
        /// Passes null for the error callback and leaves CampName null, which Validate rejects.
        /// </summary>
        private UpdatePlayerProfileCampNameRequest() : base(null)
        {
        }

        public UpdatePlayerProfileCampNameRequest(string i_campName,
                                                  Action<UpdatePlayerProfileCampNameResponse> i_successCallback,
                                                  Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            CampName = i_campName;
            SuccessCallback = i_successCallback;
        }

        /// <summary>
        /// A name made only of spaces is not empty, so it passes this check.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(CampName) &&
                   SuccessCallback != null;
        }
    }
}
