// Stands in for the device's push notification provider: this device gives no permission and no token.
using UnityEngine;

namespace BrataRen.Framework.PushNotification
{
    public class DevicePushNotification : IPushNotification
    {
        public void Awake()
        {
        }

        public void Start()
        {
        }

        public void Destroy()
        {
        }

        public bool HasPermission()
        {
            return false;
        }

        public bool IsAvailable()
        {
            return false;
        }

        public void Register()
        {
            Debug.Log("[PushNotification] Permission asked; this device grants none.");
        }

        public string GetToken()
        {
            return null;
        }
    }
}
