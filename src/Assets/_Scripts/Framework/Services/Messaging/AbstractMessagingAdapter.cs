/*
 * Base class for messaging adapters: gives subclasses a logger created on first use and tagged
 * with their runtime type, plus empty Awake, Start and Destroy hooks they may override.
 */
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services.Messaging
{
    public abstract class AbstractMessagingAdapter : IMessagingAdapter
    {
        private LogWriter _logger;

        protected LogWriter logger => _logger ?? (_logger = GGLogger.GetLogWriter(GetType()));

        public abstract void SavePushNotificationContact();
        
        public virtual void Start()
        {
        }

        public virtual void Awake()
        {
        }

        public virtual void Destroy()
        {
        }
    }
}
