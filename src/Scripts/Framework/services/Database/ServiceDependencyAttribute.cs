using System;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// Marks a service's field that the ServiceLocator fills with the service registered for ServiceType.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class ServiceDependencyAttribute : Attribute
    {
        public ServiceDependencyAttribute(Type i_serviceType)
        {
            ServiceType = i_serviceType;
        }

        public Type ServiceType { get; private set; }
    }
}
