/*
 * Exposes the public IP lookup to callback-style callers. Awake creates the real HTTP adapter, so
 * GetPublicIP must not run before Awake. GetPublicIP is async void and awaits _getPublicIP. That
 * method passes the address to the success callback, or logs the failure and rethrows. Any
 * exception reaching GetPublicIP invokes the error callback instead.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using UnityEngine;
using BrataRen.Framework.Core;
using BrataRen.Framework.Core.App;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    public class InstrumentsSDKService : AbstractService, IInstrumentsSDKService
    {

        private IInstrumentsSDKServiceAPIAdapter adapter;

        private readonly LogWriter logger = GGLogger.GetLogWriter(typeof(InstrumentsSDKService), false);

        public InstrumentsSDKService() : base(null) { }

        public void Awake()
        {
            adapter = new GGInstrumentsSDKServiceAPIAdapter();
        }

        public void Start() { }

        public void Destroy() { }

        public async void GetPublicIP( Action<string> i_successCallback, Action i_errorCallback )
        {
            try
            {
                await _getPublicIP(i_successCallback, i_errorCallback);
            } catch (Exception e) {
                // Exceptions cannot escape an async void method to the caller, so the error
                // callback is the only failure signal.
                i_errorCallback();
                logger.Debug("An exception occured during _getPublicIP call [" + e.Message + "]");
            }
        }

        private async Task _getPublicIP( Action<string> i_successCallback, Action i_errorCallback)
        {
            try
            {

                GetPublicIPRESTResponse response = await adapter.GetPublicIP();
                // If the success callback itself throws, the exception takes the same path, and
                // the error callback also runs.
                i_successCallback(response.IPAddress);

            }
            catch (Exception e)
            {
                logger.Critical(e.Message);
                // A non-GGException is rewrapped with only its message, so the original exception
                // object is not passed on.
                if (e.GetType() == typeof(GGException)) throw;
                else throw GGExceptionHelper.CreateException(GGErrorCodes.INTERNAL_ERROR, typeof(InstrumentsSDKService), e.Message);
            }
        }
    }
}
