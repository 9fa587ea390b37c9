namespace BrataRen.Framework.Services.Advertising
{
    public enum AdType
    {
        REWARDED_VIDEO
    }
}
