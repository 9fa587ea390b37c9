using Nakama;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.Framework.Services.GameBackend
{
    /// <summary>
    /// A Service class that enables multiplayer games to be easily developed without a need to write a server side code.
    /// Under the hood, a SaaS platform will be used; so all you have to do is use the provided API to access the aforementioned platform.
    ///
    /// This class acts as an adapter between the target platform and your game. At the moment we are using GameSparks,
    /// but in future we might change that and can base our code on another platform. This way, we make sure the core engine can be left untouched.
    /// </summary>
    public class GameBackendService : AbstractService, IGameBackendService
    {
        #region Static and variables

        /// <summary>
        /// Shared by every module and by the static Log helpers, and created on first use.
        /// </summary>
        private static Framework.Logger.LogWriter _logWriter = null;
        /// <summary>
        /// Keyed by the type given to AddModule, which is also the type GetModule must be asked
        /// for.
        /// </summary>
        private readonly Dictionary<Type, IGameBackendServiceModule> gbsModuleMap = new Dictionary<Type, IGameBackendServiceModule>();

        #endregion Static and variables

        public GameBackendService() : base(null)
        {
        }

        #region Static Methods

        public static Framework.Logger.LogWriter GetLogger()
        {
            if (_logWriter == null)
            {
                _logWriter = Framework.Logger.GGLogger.GetLogWriter("GameBackend");
            }
            return _logWriter;
        }

        #endregion Static Methods

        #region Overriden and public methods

        public void Awake()
        {
            GameBackend.Init(this);
        }

        /// <summary>
        /// Modules are loaded before the automatic authentication, which goes through
        /// GameBackend.AuthenticationModule.
        /// </summary>
        public void Start()
        {
            Log("GameBackendService Unity SDK version: 3.3.0");
            Log($"GameSparks Unity SDK version: {GameSparks.Core.GS.Version}");
            loadModules();

            // Auto-Auth on Start
            GameBackend.AuthenticationModule.Authenticate(() =>
            {
                Log("GameSparks authentication succeeded.");
            }, (ex) =>
            {
                Log("GameSparks authentication failed. Error details: " + ex.Message);
            });
        }

        /// <summary>
        /// Modules are destroyed in dictionary order and then forgotten, so AddModule can create
        /// fresh ones afterwards.
        /// </summary>
        public void Destroy()
        {
            foreach (var module in gbsModuleMap.Values)
            {
                module.Destroy();
            }

            gbsModuleMap.Clear();
        }

        #endregion Overriden and public methods

        #region Public Accessors

        public bool IsAvailable
        {
            get { return GameBackendServiceUtils.IsAvailable(); }
        }

        public bool IsAuthenticated
        {
            get { return GameBackend.AuthenticationModule != null && GameBackend.AuthenticationModule.IsAuthenticated; }
        }

        #endregion Public Accessors

        #region Independent Methods

        // Modules

        public void AddModule<T>() where T : IGameBackendServiceModule, new()
        {
            // A type already present is ignored, so adding it twice never reruns Awake or Start. A
            // module is awake and started before GetModule can return it.
            if (!gbsModuleMap.ContainsKey(typeof(T)))
            {
                var module = new T();
                module.SetLogger(GetLogger());
                module.Awake();
                module.Start();

                gbsModuleMap[typeof(T)] = module;
            }
        }

        public void AddModule(Type i_moduleType)
        {
            if (i_moduleType != null && !gbsModuleMap.ContainsKey(i_moduleType))
            {
                // A type without a public parameterless constructor makes Activator throw. A type
                // that does not implement IGameBackendServiceModule is skipped without notice.
                var module = Activator.CreateInstance(i_moduleType) as IGameBackendServiceModule;
                if (module != null)
                {
                    module.SetLogger(GetLogger());
                    module.Awake();
                    module.Start();

                    gbsModuleMap[i_moduleType] = module;
                }
            }
        }

        /// <summary>
        /// Returns null for an unregistered type or one not assignable to T.
        /// </summary>
        public T GetModule<T>() where T : class
        {
            return gbsModuleMap.ContainsKey(typeof(T)) ? gbsModuleMap[typeof(T)] as T : null;
        }

        /// <summary>
        /// Unlike Destroy, this does not call the module's Destroy, so its status and adapter stay
        /// as they were.
        /// </summary>
        public void RemoveModule<T>()
        {
            if (gbsModuleMap.ContainsKey(typeof(T)))
            {
                gbsModuleMap.Remove(typeof(T));
            }
        }

        private void loadModules()
        {
            // Add built-in modules that are always available
            AddModule<Authentication.AuthenticationGBSModule>();
            AddModule<Common.CommonGBSModule>();

            // The "enabledModules" entry must be a List<Type>. Null entries and already-loaded
            // types are skipped by AddModule.
            if (Context.Context.GetInstance().ContainsData("ctx/gamebackend", "enabledModules"))
            {
                List<Type> enabledModules = Context.Context.GetInstance().GetData("ctx/gamebackend", "enabledModules") as List<Type>;
                foreach (Type moduleType in enabledModules)
                {
                    AddModule(moduleType);
                }
            }
        }

        #endregion Independent Methods

        #region Logging

        public static void Log(string message)
        {
            GetLogger().Log(Logger.LogLevel.Custom, message);
        }

        /// <summary>
        /// Logged in the mock colour so mock fallbacks stand out from normal backend logging.
        /// </summary>
        public static void LogMock(string message)
        {
            GetLogger().Log(Logger.LogLevel.Custom, message, Logger.GGLogger.DEFAULT_MOCK_LOG_COLOR);
        }

        #endregion Logging
    }
}
