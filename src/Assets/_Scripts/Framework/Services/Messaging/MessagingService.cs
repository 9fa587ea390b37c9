/*
 * Fans each lifecycle call and the push-contact save out to a list of messaging adapters, in list
 * order. An exception thrown by one adapter stops the loop, so the adapters after it never get
 * that call.
 */
using System.Collections.Generic;
using BrataRen.Framework.Http;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services.Messaging
{
    public class MessagingService : AbstractService, IMessagingService
    {
        private readonly List<IMessagingAdapter> implementations;

        /// <summary>
        /// Passing null, or no argument, installs a single default adapter. An empty list is kept
        /// as it is, which makes every call a no-op.
        /// </summary>
        public MessagingService(List<IMessagingAdapter> implementations = null) : base()
        {
            if (implementations == null)
            {
                implementations = new List<IMessagingAdapter>
                {
                    new WellezoMessagingAdapter(),
                };
            }
            this.implementations = implementations;
        }

        public void Awake()
        {
            foreach (var impl in implementations)
            {
                impl.Awake();
            }
        }

        public void Start()
        {
            foreach (var impl in implementations)
            {
                impl.Start();
            }
        }

        public void Destroy()
        {
            foreach (var impl in implementations)
            {
                impl.Destroy();
            }
        }
        
        public void SavePushNotificationContact()
        {
            foreach (var impl in implementations)
            {
                impl.SavePushNotificationContact();
            }
        }
    }
}
