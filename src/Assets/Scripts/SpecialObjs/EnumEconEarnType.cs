namespace BrataRen.MergeDragons
{
    /// <summary>
    /// How currency was earned (for the economy analytics).
    /// </summary>
    public enum EnumEconEarnType
    {
        DAILY,
        CRM_CODE_REDEEM,
        SELL,
        COLLECT,
        BUY_COIN,
        BUY_ENERGY,
        BUY_STONE,
        IAP,
        TIME_PASS,
        REWARDED,
        CRM_OFFER
    }
}
