namespace BrataRen.Framework.Services.GameBackend
{
    public enum EnumModuleStatus
    {
        AWAKE,
        STARTED,
        DESTROYED
    }
}
