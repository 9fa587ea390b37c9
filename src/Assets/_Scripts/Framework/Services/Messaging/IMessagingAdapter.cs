namespace BrataRen.Framework.Logger
{
    /// <summary>
    /// One messaging provider behind the messaging service, following its lifecycle.
    /// </summary>
    public interface IMessagingAdapter
    {
        void Awake();

        void Start();

        void Destroy();

        void SavePushNotificationContact();
    }
}
