/// <summary>
/// States of the premium lands (MergeDragonsAppConfig.PREMIUM_LAND_2_STATE answers 2 outside the feature's window).
/// </summary>
public static class LandConstants
{
    public static class PremiumLand2
    {
        public const int UNUSED = 2;
    }
}
