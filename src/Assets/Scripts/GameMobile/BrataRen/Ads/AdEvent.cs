namespace BrataRen.Framework.Services.Advertising
{
    public enum AdEvent
    {
        REWARDED_VIDEO_DID_LOAD,
        USER_REWARD_RECEIVED
    }
}
