public enum WinStampTierID
{
    NONE,
    Good,
    Great,
    Epic,
}
