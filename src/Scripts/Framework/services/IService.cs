namespace BrataRen.Framework.Services
{
    /// <summary>
    /// A service held by the ServiceLocator: it is awoken, then started, when it is loaded.
    /// </summary>
    public interface IService
    {
        void Awake();

        void Start();

        void Destroy();
    }
}
