namespace BrataRen.Framework.Services.DataPolicy
{
    /// <summary>
    /// The user's answer to the data consent dialog (persisted as its number).
    /// </summary>
    public enum ConsentStatus
    {
        NO_RESPONSE = 0,
        ACCEPT = 1,
        DENY = 2
    }
}
