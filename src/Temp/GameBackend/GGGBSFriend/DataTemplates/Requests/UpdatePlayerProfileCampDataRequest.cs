/*
 * Sends a camp name and a profile picture URL together. Both go into the JSON body and the
 * callback stays local. Validate requires the base checks to pass, both strings to be non-empty
 * and a success callback to be set.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class UpdatePlayerProfileCampDataRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "campName")]
        public string CampName;
        [JsonProperty(PropertyName = "profilePictureURL")]
        public string ProfilePictureURL;

        [JsonIgnore]
        public Action<UpdatePlayerProfileCampDataResponse> SuccessCallback;

        /// <summary>
        /// Passes null for the error callback. Both strings start null, so Validate returns false
        /// for such an instance until they are set.
        /// </summary>
        private UpdatePlayerProfileCampDataRequest() : base(null)
        {
        }

        public UpdatePlayerProfileCampDataRequest(string i_campName,
                                                  string i_profilePictureURL,
                                                  Action<UpdatePlayerProfileCampDataResponse> i_successCallback,
                                                  Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            CampName = i_campName;
            ProfilePictureURL = i_profilePictureURL;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(CampName) &&
                   !string.IsNullOrEmpty(ProfilePictureURL) &&
                   SuccessCallback != null;
        }
    }
}
