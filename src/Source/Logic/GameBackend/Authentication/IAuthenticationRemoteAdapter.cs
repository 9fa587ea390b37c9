using System;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// Remote adapter the Authentication module talks to (GameSparks or mock).
    /// </summary>
    internal interface IAuthenticationRemoteAdapter
    {
        bool IsAuthenticated { get; }

        string PlayerId { get; }

        void Authenticate(Action onSuccess, Action<GameBackendServiceException> onError);

        void IsPlayerActive(Action<bool, string> onSuccess, Action<GameBackendServiceException> onError);
    }
}
