using System;

namespace BrataRen.Framework.Services.Database
{
    /// <summary>
    /// A configuration step handed to the framework and run once it is ready.
    /// </summary>
    public class ConfigurationFunction
    {
        private readonly Func<bool> function;

        public ConfigurationFunction(Func<bool> i_function)
        {
            function = i_function;
        }

        public bool Invoke()
        {
            return function != null && function();
        }
    }
}
