/*
 * Shared base for backend service modules, holding the lifecycle status that subclasses update in
 * Awake, Start and Destroy, and the logger that GameBackendService.AddModule injects through
 * SetLogger before calling Awake and Start.
 */
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services.GameBackend
{
    public abstract class AbstractGameBackendServiceModule : IGameBackendServiceModule
    {
        protected EnumModuleStatus status;

        protected LogWriter logger;

        protected IGameBackendService gameBackendService;

        public void SetLogger(LogWriter i_logger)
        {
            this.logger = i_logger;
        }

        public abstract void Awake();

        public abstract void Start();

        public abstract void Destroy();

        public EnumModuleStatus Status
        {
            get
            {
                return this.status;
            }
        }
    }
}
