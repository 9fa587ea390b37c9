using System.Threading.Tasks;

namespace BrataRen.Framework.Services.InstrumentsSDK
{
    /// <summary>
    /// The instruments backend's REST calls.
    /// </summary>
    public interface IInstrumentsSDKServiceAPIAdapter
    {
        Task<GetPublicIPRESTResponse> GetPublicIP();
    }
}
