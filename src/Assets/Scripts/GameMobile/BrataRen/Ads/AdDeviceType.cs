namespace BrataRen.Framework.Services.Advertising
{
    public enum AdDeviceType
    {
        MOBILE,
        TABLET
    }
}
