using System;
using System.Collections.Generic;
using BrataRen.MergeDragons;
using UnityEngine;

/// <summary>
/// The live event's gacha: its tiers (from the event definition), buying one with gems, and the small tier that is free once per unlock period.
/// </summary>
public static class GGGachaManager
{
    public enum GachaLevel
    {
        Small,
        Medium,
        Large,
        ExtraLarge
    }

    private const string k_lastFreeGachaKey = "gacha_last_free_timestamp";

    private static readonly Dictionary<GachaLevel, string> s_tierKeys = new Dictionary<GachaLevel, string>
    {
        { GachaLevel.Small, "small" },
        { GachaLevel.Medium, "medium" },
        { GachaLevel.Large, "large" },
        { GachaLevel.ExtraLarge, "extra_large" }
    };

    private static LiveEventGachaRO s_gachaDefinition;
    private static TimeSpan s_unlockPeriod;

    public static void SetGachaDefinition(LiveEventGachaRO gachaDefinition)
    {
        s_gachaDefinition = gachaDefinition;
    }

    public static LiveEventGachaRO GetGachaDefinition()
    {
        return s_gachaDefinition;
    }

    public static void SetGachaUnlockPeriod(TimeSpan unlockPeriod)
    {
        s_unlockPeriod = unlockPeriod;
    }

    private static TimeSpan TimeUntilFree()
    {
        DateTime lastFree = TimeUtils.FromEpochSeconds(LorraVex.GetDB().GetInt(k_lastFreeGachaKey, 0));
        TimeSpan left = lastFree + s_unlockPeriod - DateTime.UtcNow;
        return left > TimeSpan.Zero ? left : TimeSpan.Zero;
    }

    public static bool IsGachaFree()
    {
        return TimeUntilFree() == TimeSpan.Zero;
    }

    public static string GetGachaCountdownText()
    {
        return IsGachaFree() ? string.Empty : Timer.GetDisplayString((float)TimeUntilFree().TotalSeconds, false, 2);
    }

    // Charges the tier's gems (nothing for a free small one) and drops its chest on the land; onPurchase says whether it was bought.
    public static void TryPurchaseGacha(GachaLevel level, Action<bool> onPurchase)
    {
        LiveEventGachaTierRO tier;
        if (s_gachaDefinition == null || !s_gachaDefinition.GachaTierMap.TryGetValue(s_tierKeys[level], out tier))
        {
            onPurchase(false);
            return;
        }

        bool free = level == GachaLevel.Small && IsGachaFree();
        int cost = free ? 0 : tier.Cost;
        if (!Currencies.CanAfford(CurrencyID.Premium, cost))
        {
            Currencies.ShowNotEnoughPremiumCurrency();
            onPurchase(false);
            return;
        }

        if (free)
            LorraVex.GetDB().SetInt(k_lastFreeGachaKey, TimeUtils.GetEpochTimestamp());
        else
            Currencies.Charge(CurrencyID.Premium, cost, EnumEconSpendType.BUY_GACHA, MatchObjectDefinition.Definitions[tier.PrefabName]);

        DrawnObject.CreateInFreeCell(tier.PrefabName, PrefabDB.GetPrefab("ParticleRoot_ShopBuyImpact"), true);
        onPurchase(true);
    }
}
