/*
 * Has one serialized string, the profile picture URL. Validate requires the base checks to pass, a
 * non-empty URL and a success callback.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class UpdatePlayerProfilePictureURLRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "profilePictureURL")]
        public string ProfilePictureURL;

        /// <summary>
        /// Ignored by the serializer, but Validate still requires it to be non-null.
        /// </summary>
        [JsonIgnore]
        public Action<UpdatePlayerProfilePictureURLResponse> SuccessCallback;

        private UpdatePlayerProfilePictureURLRequest() : base(null)
        {
        }

        public UpdatePlayerProfilePictureURLRequest(string i_profilePictureURL,
                                                    Action<UpdatePlayerProfilePictureURLResponse> i_successCallback,
                                                    Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            ProfilePictureURL = i_profilePictureURL;
            SuccessCallback = i_successCallback;
        }

        /// <summary>
        /// Only emptiness is tested. The URL's format is not checked, so any non-empty string
        /// passes.
        /// </summary>
        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(ProfilePictureURL) &&
                   SuccessCallback != null;
        }
    }
}
