/*
 * Has a single serialized field, the client ID to unblock. The success callback is kept out of the
 * JSON, and Validate requires it along with a non-empty ID and the base checks.
 */
using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public class UnblockPlayerRequest : BaseMDGBSRequest
    {
        [JsonProperty(PropertyName = "ggClientIDToUnblock")]
        public string GGClientIDToUnblock;

        [JsonIgnore]
        public Action<UnblockPlayerResponse> SuccessCallback;

        /// <summary>
        /// Passes null for the error callback and leaves the ID null, which Validate rejects.
        /// </summary>
        private UnblockPlayerRequest() : base(null)
        {
        }

        public UnblockPlayerRequest(string i_ggClientIDToUnblock,
                                    Action<UnblockPlayerResponse> i_successCallback,
                                    Action<GameBackendServiceException> i_errorCallback) : base(i_errorCallback)
        {
            GGClientIDToUnblock = i_ggClientIDToUnblock;
            SuccessCallback = i_successCallback;
        }

        public override bool Validate()
        {
            return base.Validate() &&
                   !string.IsNullOrEmpty(GGClientIDToUnblock) &&
                   SuccessCallback != null;
        }
    }
}
