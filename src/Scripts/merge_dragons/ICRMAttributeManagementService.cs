using BrataRen.Framework.Services;

namespace BrataRen.Framework.ServiceUtils
{
    /// <summary>
    /// The CRM user attributes service, as LorraVex registers it.
    /// </summary>
    public interface ICRMAttributeManagementService : IService
    {
    }
}
