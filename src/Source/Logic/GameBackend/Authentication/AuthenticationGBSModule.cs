/*
 * Authentication module that picks a backend adapter from the framework context on Awake and
 * forwards authentication requests to it. Results reach the caller through the success and error
 * callbacks, and each Authenticate outcome is also broadcast as an event after the caller's
 * callback runs. Once Destroy clears the adapter, the properties read as not authenticated with no
 * player ID, and both calls fail at once through the error callback.
 */
using BrataRen.Framework.Context;
using BrataRen.Framework.Core.EventSystem;

namespace BrataRen.Framework.Services.GameBackend.Authentication
{
    public class AuthenticationGBSModule : AbstractGameBackendServiceModule
    {
        private IAuthenticationRemoteAdapter adapter;

        public override void Awake()
        {
            // A missing or non-string context value becomes null, which the factory maps to the
            // mock adapter, as it does any name other than Gamesparks.
            var backendAdapterStr = Context.Context.GetInstance().GetData("ctx/gamebackend", "gameBackendAdapter") as string;
            adapter = AuthenticationRemoteAdapterFactory.GetAuthenticationAdapter(backendAdapterStr);

            status = EnumModuleStatus.AWAKE;
            if (logger != null)
            {
                logger.Info("GameBackendService Authentication module is awake!");
            }
        }

        public override void Start()
        {
            status = EnumModuleStatus.STARTED;
            if (logger != null)
            {
                logger.Info("GameBackendService Authentication module is started!");
            }
        }

        public override void Destroy()
        {
            adapter = null;

            status = EnumModuleStatus.DESTROYED;
            if (logger != null)
            {
                logger.Info("GameBackendService Authentication module is destroyed!");
            }
        }

        public bool IsAuthenticated
        {
            get { return adapter != null && adapter.IsAuthenticated; }
        }

        public string PlayerId
        {
            get { return adapter == null ? null : adapter.PlayerId;  }
        }

        public void Authenticate(System.Action i_onSuccess, System.Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Authentication adapter is not set. Try again later."));
                return;
            }


            adapter.Authenticate(() =>
            {
                i_onSuccess();
                // The event is dispatched only after i_onSuccess returns, so an exception thrown
                // by the callback skips it.
                EventDispatcher.DispatchEvent("ggevent-gbs-auth-success");
            }, (ex) =>
            {
                i_onError(ex);
                EventDispatcher.DispatchEvent("ggevent-gbs-auth-error");
            });
        }

        public void IsPlayerActive(System.Action<bool, string> i_onSuccess, System.Action<GameBackendServiceException> i_onError)
        {
            if (adapter == null)
            {
                i_onError(new GameBackendServiceException("Authentication adapter is not set. Try again later."));
                return;
            }

            adapter.IsPlayerActive(i_onSuccess, i_onError);
        }
    }
}
