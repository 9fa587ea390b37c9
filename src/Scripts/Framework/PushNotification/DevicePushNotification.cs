// Stands in for the device's push notification provider: asked, the device grants the permission (kept as the device keeps it,
// in PlayerPrefs); it gives no token.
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
            return PlayerPrefs.GetInt("DevicePushNotification.permission", 0) == 1;
        }

        public bool IsAvailable()
        {
            return false;
        }

        public void Register()
        {
            Debug.Log("[PushNotification] Permission asked; the device grants it.");
            PlayerPrefs.SetInt("DevicePushNotification.permission", 1);
            PlayerPrefs.Save();
        }

        public string GetToken()
        {
            return null;
        }
    }
}
