// Stands in for the device's push notification provider: the device grants permission only when the setting PUSH_NOTIFICATIONS
// is "granted"; it then gives a token of its own, made once per install and kept in PlayerPrefs.
using System;
using UnityEngine;

namespace BrataRen.Framework.PushNotification
{
    public class DevicePushNotification : IPushNotification
    {
        private const string TOKEN_KEY = "wellezo_device_token";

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
            return Environment.GetEnvironmentVariable("PUSH_NOTIFICATIONS") == "granted";
        }

        public bool IsAvailable()
        {
            return HasPermission();
        }

        public void Register()
        {
            Debug.Log(HasPermission() ? "[PushNotification] Permission asked; the device grants it, token " + GetToken()
                                      : "[PushNotification] Permission asked; this device grants none.");
        }

        public string GetToken()
        {
            if (!HasPermission()) return null;
            if (!PlayerPrefs.HasKey(TOKEN_KEY))
            {
                PlayerPrefs.SetString(TOKEN_KEY, Guid.NewGuid().ToString("N"));
                PlayerPrefs.Save();
            }
            return PlayerPrefs.GetString(TOKEN_KEY);
        }
    }
}
