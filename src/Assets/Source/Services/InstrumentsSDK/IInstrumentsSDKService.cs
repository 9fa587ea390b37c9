using System;

namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// Device and network instruments: the public IP address of this device.
    /// </summary>
    public interface IInstrumentsSDKService
    {
        void GetPublicIP(Action<string> i_successCallback, Action i_errorCallback);
    }
}
