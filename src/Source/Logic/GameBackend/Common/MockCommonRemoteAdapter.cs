/*
 * Backend-free Common adapter whose every query throws NotSupportedException synchronously, so
 * neither callback is ever called and the exception propagates to whoever called the module.
 */
using System;

namespace BrataRen.Framework.Services.GameBackend.Common
{
    public class MockCommonRemoteAdapter : ICommonRemoteAdapter
    {
        public MockCommonRemoteAdapter()
        {
        }

        public void GetCurrentServerUTC(string _callbackPayload, Action<string, double?, double?> onSuccess, Action<GameBackendServiceException> onError)
        {
            // CommonGBSModule forwards here only after its adapter and authentication checks pass,
            // so this throw reaches only calls that passed both.
            throw new NotSupportedException("GetCurrentServerUTC is not supported by the mock adapter.");
        }

        public void GetApplicationSettings(string i_applicationID, Action<RemoteAppSettings> onSuccess, Action<GameBackendServiceException> onError)
        {
            throw new NotSupportedException("GetApplicationSettings is not supported by the mock adapter.");
        }

        public void GetClientIP(string i_callbackPayload, Action<string, string> i_onSuccess, Action<GameBackendServiceException> i_onError)
        {
            throw new NotSupportedException("GetClientIP is not supported by the mock adapter.");
        }
    }
}
