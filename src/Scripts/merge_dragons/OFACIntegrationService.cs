namespace BrataRen.Framework.Services.OFACIntegrationSDK
{
    /// <summary>
    /// The OFAC (sanctions) integration service, as LorraVex registers it; nothing in the game asks it for anything yet.
    /// </summary>
    public class OFACIntegrationService : AbstractService, IOFACIntegrationService
    {
        public OFACIntegrationService() : base(null) { }

        public void Awake() { }

        public void Start() { }

        public void Destroy() { }
    }
}
