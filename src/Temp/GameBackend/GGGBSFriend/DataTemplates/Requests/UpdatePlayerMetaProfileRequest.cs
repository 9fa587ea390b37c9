/*
 * Wraps a PlayerMetaProfileRO under the metaProfile JSON key. Validate requires the base checks to
 * pass, a non-null profile and a success callback.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class UpdatePlayerMetaProfileRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "metaProfile")]
        public PlayerMetaProfileRO MetaProfile;

        [JsonIgnore]
        public Action<UpdatePlayerMetaProfileResponse> SuccessCallback;

        private UpdatePlayerMetaProfileRequest() : base(null)
        {
        }

        public UpdatePlayerMetaProfileRequest(PlayerMetaProfileRO i_metaProfile,
                                              Action<UpdatePlayerMetaProfileResponse> i_successCallback,
                                              Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            MetaProfile = i_metaProfile;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            // Only the profile reference is tested for null. Its own fields are not inspected
            // here, so a profile object with nothing filled in still passes.
            return base.Validate() &&
                   MetaProfile != null &&
                   SuccessCallback != null;
        }
    }
}
