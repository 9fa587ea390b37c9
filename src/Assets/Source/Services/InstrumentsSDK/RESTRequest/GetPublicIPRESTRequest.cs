namespace BrataRen.Framework.Services.InstrumentsSDK 
{   /// <summary>
    /// Encapsulates request parameters to retrieve current IP
    /// </summary>
    public class GetPublicIPRESTRequest : BrataRen.Framework.Core.GGRESTBaseRequest
    {
        /// <summary>
        /// Adds no fields beyond the base request.
        /// </summary>
        public GetPublicIPRESTRequest() : base() { }
    }
}
