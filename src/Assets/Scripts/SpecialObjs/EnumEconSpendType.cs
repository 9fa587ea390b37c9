namespace BrataRen.MergeDragons
{
    /// <summary>
    /// What currency was spent on (for the economy analytics).
    /// </summary>
    public enum EnumEconSpendType
    {
        UPGRADE_ZEN_TEMPLE,
        SKIP_GOAL,
        DOUBLE_REWARD,
        EVENT_FINAL_ITEM,
        BUY_TIME,
        LEVEL_REWARD,
        SPIN,
        RESPIN,
        WAKE_UP,
        PLAY_LEVEL,
        BUY_ITEM,
        BUY_ITEM_KALA,
        BUY_BUNDLE,
        DUPLICATE,
        BOOSTER_PURCHASE,
        SPEEDUP,
        CODE_RETURN,
        BUY_COIN,
        BUY_ENERGY,
        BUY_STONE,
        UNLOCK,
        BUY_GACHA,
        BUY_HEART,
        PLAY_SCORE_ATTACK,
        SPINNER_STANDARD,
        SPINNER_PREMIUM
    }
}
