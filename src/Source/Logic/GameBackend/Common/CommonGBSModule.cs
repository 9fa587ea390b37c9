/*
 * Module for general backend queries (server time, application settings and client IP) that picks
 * its adapter from the framework context on Awake. Each query checks, in order, that an adapter is
 * set and that the authentication module reports the player authenticated, and reports a failed
 * check synchronously through the error callback without reaching the backend. Queries that pass
 * are forwarded unchanged, so results and backend errors come from the adapter.
 */
using BrataRen.Framework.Context;

namespace BrataRen.Framework.Services.GameBackend.Common
{
    public class CommonGBSModule : AbstractGameBackendServiceModule
    {
        private ICommonRemoteAdapter adapter;

        public override void Awake()
        {
            // This reads the same context key as the authentication module, so both modules
            // resolve the same adapter name; an absent or unknown name selects the mock adapter.
            var backendAdapterStr = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            adapter = CommonRemoteAdapterFactory.GetCommonServiceAdapter(backendAdapterStr);

            status = EnumModuleStatus.AWAKE;
            if (logger != null)
            {
                logger.Info("GameBackendService Common module is awake!");
            }
        }

        public override void Start()
        {
            // nothing special to do
            status = EnumModuleStatus.STARTED;
            if (logger != null)
            {
                logger.Info("GameBackendService Common module is started!");
            }
        }

        public override void Destroy()
        {
            adapter = null;

            status = EnumModuleStatus.DESTROYED;
            if (logger != null)
            {
                logger.Info("GameBackendService Common module is destroyed!");
            }
        }

        /// <summary>
        /// With the mock adapter, a call that passes both checks throws NotSupportedException
        /// instead of invoking either callback; the same holds for the other two queries.
        /// </summary>
        public void GetCurrentServerUTC(string i_callbackPayload, System.Action<string, double?, double?> i_onSuccess, System.Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Common module adapter is not set."));
                return;
            }

            // loadModules adds the authentication module before this one, and its IsAuthenticated
            // stays false until an Authenticate call has succeeded through its adapter.
            if (!GameBackend.AuthenticationModule.IsAuthenticated)
            {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            adapter.GetCurrentServerUTC(i_callbackPayload, i_onSuccess, i_onError);
        }

        public void GetApplicationSettings(string i_applicationID, System.Action<RemoteAppSettings> i_onSuccess, System.Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Common module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated)
            {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            adapter.GetApplicationSettings(i_applicationID, i_onSuccess, i_onError);
        }

        public void GetClientIP(string i_callbackPayload, System.Action<string, string> i_onSuccess, System.Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Common module adapter is not set."));
                return;
            }

            if (!GameBackend.AuthenticationModule.IsAuthenticated)
            {
                i_onError(new GameBackendServiceException("You must authenticate to the backend service first"));
                return;
            }

            adapter.GetClientIP(i_callbackPayload, i_onSuccess, i_onError);
        }
    }
}
