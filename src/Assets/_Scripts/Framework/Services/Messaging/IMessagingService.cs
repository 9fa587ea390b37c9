namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// Messaging: saves this device's push notification contact with every messaging provider.
    /// </summary>
    public interface IMessagingService
    {
        void SavePushNotificationContact();
    }
}
