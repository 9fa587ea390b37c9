using System;
using BrataRen.MergeDragons;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Holds the single active daily gem pass, or null when the player has none.
/// </summary>
public class DailyPass
{
    public static DailyPass Instance = null;

    // Save Data
    public int         GemsPerDay;
    public int         TotalDaysStartedWith;
    public int         DaysCollected;
    public int         DaysLeftToCollect;

    /// <summary>
    /// When it was "purchased"
    /// </summary>
    public DateTime CreationTime;
    public DateTime LastCollectedTime;
    public DateTime LastUpdatedTime;

    /// <summary>
    /// Used to compute how many days the player missed and update them accordingly
    /// </summary>
    public int DaysMissed
    {
        get
        {
            // Missed days are what remains after collected and still-collectable days. For
            // example, 30 total, 10 collected and 17 left gives 3 missed.
            return TotalDaysStartedWith - DaysCollected - DaysLeftToCollect;
        }
    }

    public bool CollectedToday
    {
        get
        {
            // With nothing collected yet, LastCollectedTime is never compared, so a default value
            // cannot count as today.
            if ( DaysCollected == 0 )
                return false;
            return Globals.IsToday( LastCollectedTime );
        }
    }

    // Class stuff
    private DailyPass()
    {

    }

    private DailyPass( PremiumCurrencyPackDefinition def )
    {
        GemsPerDay = def.NumberOfGems;
        TotalDaysStartedWith = def.SubscriptionDays;

        DaysLeftToCollect = def.SubscriptionDays;
        DaysCollected = 0;
        CreationTime = GGDate.UtcNow();
        LastUpdatedTime = GGDate.UtcNow();
    }

    public static void NewDailyPassPurchased( PremiumCurrencyPackDefinition def )
    {
        if ( Instance != null )
        {
            GuiManager.ErrorMessage( "New Daily Pass purchased while there is an existing one still. This should not be possible." );
            return;
        }
        if ( !def.IsSubscription )
        {
            GuiManager.ErrorMessage( "Trying to init a Daily Pass with a PremiumCurrencyDef that isn't a subscription." );
        }

        // Gems for the first day are offered at once on purchase.
        Instance = new DailyPass( def );

        ShowDailyGemsCollectedDialogAndTryGiveGems();
    }

    /// <summary>
    /// Checks and returns if there are gems that need to be applied to the player's currencies via a 
    /// call to TryGiveTodaysGems.
    /// </summary>
    /// <returns></returns>
    public static bool HasGemsToCollectToday()
    {
        if ( Instance == null )
        {
            return false; // Not an error case, since this is often called by code that might not just be concerned with dailypass on its own.
        }

        if ( Instance.CollectedToday )
        {
            return false;
        }

        // Update number of missed days
        Instance.UpdateMissedDays();

        if ( Instance.DaysLeftToCollect <= 0 )
        {
            return false;
        }

        return true;
    }

    public static void ShowDailyGemsCollectedDialogAndTryGiveGems()
    {
        if ( Instance == null )
        {
            return;
        }

        // First try to give gems for today if there are any
        Instance.TryGiveTodaysGems();

        // Show the dialog.
        if ( Game.InWorld )
        {
            Singleton<WorldMap_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
        }

        else if ( Game.InLevelOrHome )
        {
            Singleton<InLevel_UIEventHandler>.Instance.Modal_CollectDailyGems.Show();
        }
    }

    public void TryGiveTodaysGems()
    {
        // This also applies missed days, so DaysLeftToCollect is current before it is decremented.
        if ( !HasGemsToCollectToday() )
        {
            return;
        }

        Singleton<AudioManager>.Instance.Play( Singleton<AudioManager>.Instance.SFX_CollectDailyGems );
        Currencies.Credit( CurrencyID.Premium, GemsPerDay, EnumEconEarnType.DAILY );
        DaysCollected += 1;
        DaysLeftToCollect -= 1;
        LastCollectedTime = GGDate.UtcNow();
        LastUpdatedTime = GGDate.UtcNow();
    }

    private void UpdateMissedDays()
    {
        // For example, if DaysAgo reports 3, then 2 days are taken from DaysLeftToCollect. Zero or
        // one day ago changes nothing.
        int daysMissed = Globals.DaysAgo( LastUpdatedTime ) - 1; //-1 because today doesn't count
        if ( daysMissed <= 0 )
        {
            return;
        }

        DaysLeftToCollect -= daysMissed;
        // LastUpdatedTime only moves when days were deducted, so the same gap is never subtracted
        // twice.
        LastUpdatedTime = GGDate.UtcNow();
    }

    /// <summary>
    /// Removes all local data for the daily pass no matter what. This is intended
    /// to be called to mimic the player NOT owning a daily pass even if they do.
    /// </summary>
    public static void Debug_ClearDailyPass()
    {
        Instance = null;
    }

    /// <summary>
    /// This method is intended for debugging the number of days left for the DailyPass and shouldn't force
    /// the player to collect any gems, etc. Just change the number.
    /// </summary>
    public static void Debug_SetDaysLeft( int numDaysLeft )
    {
        if ( Instance == null )
        {
            return;
        }

        Instance.DaysLeftToCollect = numDaysLeft;
    }

    /// <summary>
    /// This method is intended for debugging and will force today to show that the gems haven't been
    /// collected yet. It doesn't pop up any UI to make the player collect.
    /// </summary>
    public static void Debug_SetTodayAsNotCollected()
    {
        if ( Instance == null )
        {
            return;
        }

        if ( !HasGemsToCollectToday() )
        {
            // Setting LastCollectedTime to yesterday makes CollectedToday false without touching
            // the day counters.
            Instance.LastCollectedTime = GGDate.UtcNow().AddDays( -1 );
        }
    }

    public static SaveData_DailyPass GetSaveDataObject()
    {
        if ( Instance == null )
        {
            return null;
        }

        // A pass with no days left is not saved, so it is gone after the next load.
        if ( Instance.DaysLeftToCollect <= 0 )
        {
            return null;
        }

        SaveData_DailyPass data = new SaveData_DailyPass();
        data.GemsPerDay = Instance.GemsPerDay;
        data.TotalDaysStartedWith = Instance.TotalDaysStartedWith;
        data.DaysCollected = Instance.DaysCollected;
        data.DaysLeftToCollect = Instance.DaysLeftToCollect;
        data.CreationTime = Instance.CreationTime;
        data.LastCollectedTime = Instance.LastCollectedTime;
        data.LastUpdatedTime = Instance.LastUpdatedTime;
        return data;
    }

    public static void InitFromSaveData( SaveData_DailyPass data )
    {
        // Null save data leaves Instance as it is.
        if ( data == null ) 
            return;

        Instance = new DailyPass();
        Instance.GemsPerDay = data.GemsPerDay;
        Instance.TotalDaysStartedWith = data.TotalDaysStartedWith;
        Instance.DaysCollected = data.DaysCollected;
        Instance.DaysLeftToCollect = data.DaysLeftToCollect;
        Instance.CreationTime = data.CreationTime;
        Instance.LastCollectedTime = data.LastCollectedTime;
        Instance.LastUpdatedTime = data.LastUpdatedTime;
        // Days that passed while the game was closed are deducted on load.
        Instance.UpdateMissedDays();
    }

    //
    // CRM
    //
    public static void CRM_CreditDailyGemPack()
    {
        var packs = PremiumCurrencyPackDefinition.Definitions;
        // find the daily gem pack
        var res = packs.Find( item => item.IsSubscription && item.SubscriptionDays == 30 );
        if ( res == null )
        {
            GuiManager.ErrorMessage( "Trying to credit a Daily Gems Pack, but could not find the definition." );
            return;
        }

        if ( Instance != null )
        {
            // If they purchased over and over
            if ( ( Instance.TotalDaysStartedWith + res.SubscriptionDays ) >= 60 )
            {
                Instance.DaysLeftToCollect = 60;
                Instance.TotalDaysStartedWith = 60;
                Instance.DaysCollected = 0;
            }
            else
            {
                Instance.DaysLeftToCollect += res.SubscriptionDays;
                Instance.TotalDaysStartedWith += res.SubscriptionDays;
            }
        }
        else
        {
            Instance = new DailyPass( res );
        }

        // Try to give their gems
        Instance?.TryGiveTodaysGems();
    }
}
