using System;
using System.Collections.Generic;
using System.Reflection;
using BrataRen.Framework.Services.Database;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Holds the app's services by the type they are asked for. Loading a batch registers it, fills the
    /// [ServiceDependency] fields of its services, then awakes and starts them in the order given.
    /// </summary>
    public class ServiceLocator
    {
        private static ServiceLocator instance;

        private readonly Dictionary<Type, IService> serviceMap = new Dictionary<Type, IService>();

        public static ServiceLocator Instance
        {
            get { return instance ?? (instance = new ServiceLocator()); }
        }

        public T GetService<T>()
        {
            IService service;
            serviceMap.TryGetValue(typeof(T), out service);
            return service is T ? (T)service : default(T);
        }

        public void LoadServices(Dictionary<Type, IService> i_services, Action i_onServicesLoaded)
        {
            foreach (KeyValuePair<Type, IService> pair in i_services)
            {
                serviceMap[pair.Key] = pair.Value;
            }
            foreach (IService service in i_services.Values)
            {
                injectDependencies(service);
            }
            foreach (IService service in i_services.Values)
            {
                service.Awake();
            }
            foreach (IService service in i_services.Values)
            {
                service.Start();
            }
            i_onServicesLoaded?.Invoke();
        }

        private void injectDependencies(IService i_service)
        {
            for (Type type = i_service.GetType(); type != null; type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ServiceDependencyAttribute dependency = field.GetCustomAttribute<ServiceDependencyAttribute>();
                    if (dependency != null)
                    {
                        IService service;
                        serviceMap.TryGetValue(dependency.ServiceType, out service);
                        field.SetValue(i_service, service);
                    }
                }
            }
        }
    }
}
