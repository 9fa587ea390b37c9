namespace BrataRen.Framework.Services.GameBackend
{
    public interface IGameBackendService : IService
    {
        bool IsAvailable { get; }

        bool IsAuthenticated { get; }

        T GetModule<T>() where T : class;
    }
}
