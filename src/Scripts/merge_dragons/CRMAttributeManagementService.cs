using BrataRen.Framework.Services;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// The CRM user attributes service, as LorraVex registers it; nothing in the game asks it for anything yet.
    /// </summary>
    public class CRMAttributeManagementService : AbstractService, ICRMAttributeManagementService
    {
        public CRMAttributeManagementService() : base(null) { }

        public void Awake() { }

        public void Start() { }

        public void Destroy() { }
    }
}
