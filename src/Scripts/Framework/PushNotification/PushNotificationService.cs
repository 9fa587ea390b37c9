namespace BrataRen.Framework.PushNotification
{
    public static class PushNotificationService
    {
        /// <summary>
        /// The push notification service of the platform the app runs on.
        /// </summary>
        public static IPushNotification GetPlatformService()
        {
            return new DevicePushNotification();
        }
    }
}
