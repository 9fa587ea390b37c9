using BrataRen.Framework.Services;

namespace BrataRen.Framework.PushNotification
{
    /// <summary>
    /// The device's push notifications: permission, availability, registration and the device token.
    /// </summary>
    public interface IPushNotification : IService
    {
        bool HasPermission();

        bool IsAvailable();

        void Register();

        string GetToken();
    }
}
