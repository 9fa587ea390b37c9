namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    /// <summary>
    /// The OFAC (sanctions) integration service, as LorraVex registers it.
    /// </summary>
    public interface IOFACIntegrationService : IService
    {
    }
}
