/*
 * Backend-free adapter: Authenticate marks the player authenticated with a fixed ID and calls
 * onSuccess before returning, while IsPlayerActive reports an active player with no reason, even
 * before authentication. Neither method ever calls onError.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    /// <summary>
    /// Mock authentication adapter
    /// </summary>
    internal class MockAuthenticationRemoteAdapter : IAuthenticationRemoteAdapter
    {
        private bool _isAuthenticated = false;
        private string _playerId;

        public MockAuthenticationRemoteAdapter()
        {
        }

        public bool IsAuthenticated
        {
            get { return this._isAuthenticated; }
        }

        public string PlayerId
        {
            get { return this._playerId; }
        }

        public void Authenticate(Action onSuccess, Action<GameBackendServiceException> onError)
        {
            this._isAuthenticated = true;
            this._playerId = "mockPlayerId";
            onSuccess();
        }

        public void IsPlayerActive(Action<bool, string> onSuccess, Action<GameBackendServiceException> onError)
        {
            onSuccess(true, null);
        }
    }
}
