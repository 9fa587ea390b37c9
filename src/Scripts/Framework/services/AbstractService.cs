using System;
using System.Reflection;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services
{
    /// <summary>
    /// Base of the framework's services: gives them their logger (des) and hands the IService lifecycle
    /// to the Awake/Start/Destroy methods the service itself declares.
    /// </summary>
    public abstract class AbstractService : IService
    {
        protected LogWriter des;

        protected AbstractService(object i_contextDef = null)
        {
            des = GGLogger.GetLogWriter(GetType(), false);
        }

        void IService.Awake()
        {
            runLifecycleMethod("Awake");
        }

        void IService.Start()
        {
            runLifecycleMethod("Start");
        }

        void IService.Destroy()
        {
            runLifecycleMethod("Destroy");
        }

        protected static UnityEngine.Object Instantiate(UnityEngine.Object i_original)
        {
            return UnityEngine.Object.Instantiate(i_original);
        }

        private void runLifecycleMethod(string i_name)
        {
            MethodInfo method = GetType().GetMethod(i_name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
            if (method != null)
            {
                ((Action)Delegate.CreateDelegate(typeof(Action), this, method))();
            }
        }
    }
}
