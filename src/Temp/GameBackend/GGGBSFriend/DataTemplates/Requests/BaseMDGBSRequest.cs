using BrataRen.Framework.Services.GameBackend;
using Newtonsoft.Json;
using System;

namespace BrataRen.MergeDragons
{
    public abstract class BaseMDGBSRequest
    {
        [JsonIgnore]
        public Action<GameBackendServiceException> ErrorCallback;

        protected BaseMDGBSRequest(Action<GameBackendServiceException> i_errorCallback)
        {
            ErrorCallback = i_errorCallback;
        }

        public virtual bool Validate()
        {
            return ErrorCallback != null;
        }
    }
}
