/*
 * Keeps a static store of each currency's amount, cap, new-game starting value and icon prefab,
 * and runs the game's credits, charges, refills and related dialogs. Init fills the dictionaries
 * and must run before anything else here reads them, because the getters and UpdateCurrencyAmount
 * index them directly. SetNewGameData then applies the starting values. Amount changes pass
 * through either UpdateCurrencyAmount (delta-based, cap-aware) or SetCurrencyAmount (absolute);
 * both write CurrencyAmounts and then refresh the shop pips and spend banners. Premium differs
 * from the others: its cap is raised to fit any larger amount instead of clamping it. Energy is
 * also regenerated on a timer, and Stone or Emblems amounts can be turned into reward prefabs in
 * camp.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using I2.Loc;
using BrataRen.MergeDragons;
using BrataRen.MergeDragons.UI;
using BrataRen.Framework.Context;

public static class Currencies
{
    public const int k_MAX_OVERFILLED_ENERGY = 15;      //Maximum amount allowed for energy overfilling. There's no cap displayed anywhere; Just a fail safe

    /// <summary>
    /// Current storage limit per currency. UpdateCurrencyCap keeps a cap at or above
    /// Globals.CurrencyBaseStorageAmounts, but DEBUG_CheatCapTo and MakeSureCapIsAtLeast write it
    /// directly.
    /// </summary>
    public static UberDictionary<CurrencyID, int> CurrencyCaps                = new UberDictionary<CurrencyID, int>         ("CurrencyCaps",                "Currencies.cs");
    /// <summary>
    /// Live balances, read by the properties and GetCurrencyAmount. Only the IDs added in Init are
    /// present, and GetCurrencyAmount returns 0 for any other ID.
    /// </summary>
    public static UberDictionary<CurrencyID, int> CurrencyAmounts             = new UberDictionary<CurrencyID, int>         ("CurrencyAmounts",             "Currencies.cs");
    public static UberDictionary<CurrencyID, int> CurrencyNewGameAmounts      = new UberDictionary<CurrencyID, int>         ("CurrencyNewGameAmounts",      "Currencies.cs");
    public static UberDictionary<CurrencyID, string> CurrencyIconPrefabs      = new UberDictionary<CurrencyID, string>      ("CurrencyIconPrefabs",         "Currencies.cs");

    public static Color Color_CurrencyText              = new Color(1, 0.929f, 0.353f, 1);
    public static Color Color_CurrencyTextUnaffordable  = new Color(1, 0.075f, 0.129f, 1);

    #region Energy & Life Generation
    /// <summary>
    /// Premium price of one unit of energy; CostToRefillEnergy multiplies the missing energy by
    /// this.
    /// </summary>
    public static int k_energyCostInPremium;
    public static int k_energyEveryNSeconds;
    /// <summary>
    /// Next energy appointment. SetNewGameData resets it, and UpdateEnergyFromAppointment reads it
    /// to count elapsed cycles.
    /// </summary>
    public static TimeStamp s_nextEnergyTime;

    public static int k_lifeCostPerEachInPremium;
    public static int k_lifeCostToRefill;
    public static int k_lifeEveryNSeconds;
    public static TimeStamp s_nextLifeTime;
    #endregion

    #region Booster starting values and costs

    /// <summary>
    /// Starting booster counts. Init copies them into CurrencyNewGameAmounts, so they must be set
    /// before Init runs. SetNewGameData also reads them directly.
    /// </summary>
    public static int k_Booster_Initial_Value_Shovel;
    public static int k_Booster_Initial_Value_Bomb;
    public static int k_Booster_Initial_Value_Swapper;

    public static int k_PremiumCostShovel;
    public static int k_PremiumCostBomb;
    public static int k_PremiumCostSwapper;
    public static int k_PremiumCostBundleShovel;
    public static int k_PremiumCostBundleBomb;
    public static int k_PremiumCostBundleSwapper;
    public static int k_ShovelBundleSize;
    public static int k_BombBundleSize;
    public static int k_SwapperBundleSize;
    #endregion

    /// <summary>
    /// Resources that are used by upgrading actions.
    /// </summary>
    public static int Emblems
    {
        get { return GetCurrencyAmount(CurrencyID.Emblems); }
        // The setter passes forceUlt true, so an amount above the cap is stored as-is for
        // non-Premium currencies instead of being clamped.
        set { SetCurrencyAmount(CurrencyID.Emblems, value, true); }
    }
    /// <summary>
    /// Resources that are used by upgrading actions.
    /// </summary>
    public static int Stone
    {
        get { return GetCurrencyAmount(CurrencyID.Stone); }
        set { SetCurrencyAmount(CurrencyID.Stone, value, true); }
    }
    public static int Premium
    {
        get { return GetCurrencyAmount(CurrencyID.Premium); }
        set { SetCurrencyAmount(CurrencyID.Premium, value, true); }
    }
    public static int Energy
    {
        get { return GetCurrencyAmount(CurrencyID.Energy); }
        set { SetCurrencyAmount(CurrencyID.Energy, value, true); }
    }
    public static int Life
    {
        get { return GetCurrencyAmount(CurrencyID.Life); }
        set { SetCurrencyAmount(CurrencyID.Life, value, true); }
    }
    public static int LifeDepleted
    {
        // How many lives are missing below the cap. For example, a cap of 5 with 2 lives gives 3.
        get { return CurrencyCaps[CurrencyID.Life] - CurrencyAmounts[CurrencyID.Life]; }
    }
    public static int Booster_Shovel
    {
        get { return GetCurrencyAmount(CurrencyID.Booster_Shovel); }
        set { SetCurrencyAmount(CurrencyID.Booster_Shovel, value, true); }
    }
    public static int Booster_Bomb
    {
        get { return GetCurrencyAmount(CurrencyID.Booster_Bomb); }
        set { SetCurrencyAmount(CurrencyID.Booster_Bomb, value, true); }
    }
    public static int Booster_Swapper
    {
        get { return GetCurrencyAmount(CurrencyID.Booster_Swapper); }
        set { SetCurrencyAmount(CurrencyID.Booster_Swapper, value, true); }
    }
    public static int CostToRefillEnergy
    {
        // Premium price to bring energy up to its cap. For example, cap 10, energy 4 and 2 per
        // unit give (10 - 4) * 2 = 12. If energy is above the cap, the result is negative.
        get { return (CurrencyCaps[CurrencyID.Energy] - Energy) * k_energyCostInPremium; }
    }

    #region Init
    /// <summary>
    /// Adds one entry per currency to each dictionary. These dictionaries are not cleared first, so
    /// Init is meant to run once. Every balance starts at zero here; SetNewGameData or loaded data
    /// supplies real amounts afterward.
    /// </summary>
    public static void Init()
    {
        CurrencyCaps.Add(CurrencyID.Emblems, Globals.CurrencyBaseStorageAmounts[CurrencyID.Emblems]);
        CurrencyCaps.Add(CurrencyID.Stone, Globals.CurrencyBaseStorageAmounts[CurrencyID.Stone]);
        CurrencyCaps.Add(CurrencyID.Premium, Globals.CurrencyBaseStorageAmounts[CurrencyID.Premium]);
        // The energy cap and the energy starting count come from ChaliceTestManager, not from
        // Globals.CurrencyBaseStorageAmounts.
        CurrencyCaps.Add(CurrencyID.Energy, ChaliceTestManager.GetChaliceCap());
        CurrencyCaps.Add(CurrencyID.Life, Globals.CurrencyBaseStorageAmounts[CurrencyID.Life]);
        CurrencyCaps.Add(CurrencyID.Booster_Shovel, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Shovel]);
        CurrencyCaps.Add(CurrencyID.Booster_Bomb, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Bomb]);
        CurrencyCaps.Add(CurrencyID.Booster_Swapper, Globals.CurrencyBaseStorageAmounts[CurrencyID.Booster_Swapper]);

        CurrencyNewGameAmounts.Add(CurrencyID.Emblems, 95);
        CurrencyNewGameAmounts.Add(CurrencyID.Stone, 30);
        // The starting Premium amount can be overridden by the settings context. It falls back to
        // 200 when that key is absent.
        if (Context.GetInstance().ContainsData("mdsettingsctx", "sttg/initialgemamount"))
        {
            int initGemAmount = (int)Context.GetInstance().GetData("mdsettingsctx", "sttg/initialgemamount");
            CurrencyNewGameAmounts.Add(CurrencyID.Premium, initGemAmount);
        }
        else
        {
            CurrencyNewGameAmounts.Add(CurrencyID.Premium, 200);
        }
        CurrencyNewGameAmounts.Add(CurrencyID.Energy, ChaliceTestManager.GetChaliceStartingCount());
        CurrencyNewGameAmounts.Add(CurrencyID.Life, Globals.CurrencyBaseStorageAmounts[CurrencyID.Life]);
        CurrencyNewGameAmounts.Add(CurrencyID.Booster_Shovel, Currencies.k_Booster_Initial_Value_Shovel);
        CurrencyNewGameAmounts.Add(CurrencyID.Booster_Bomb, Currencies.k_Booster_Initial_Value_Bomb);
        CurrencyNewGameAmounts.Add(CurrencyID.Booster_Swapper, Currencies.k_Booster_Initial_Value_Swapper);

        // All balances are zeroed so that UpdateCurrencyAmount, which adds deltas, produces exact
        // starting values when SetNewGameData runs on a fresh state.
        CurrencyAmounts.Add(CurrencyID.Emblems, 0);
        CurrencyAmounts.Add(CurrencyID.Stone, 0);
        CurrencyAmounts.Add(CurrencyID.Premium, 0);
        CurrencyAmounts.Add(CurrencyID.Energy, 0);
        CurrencyAmounts.Add(CurrencyID.Life, 0);
        CurrencyAmounts.Add(CurrencyID.Booster_Shovel, 0);
        CurrencyAmounts.Add(CurrencyID.Booster_Bomb, 0);
        CurrencyAmounts.Add(CurrencyID.Booster_Swapper, 0);

        // Only five currencies get an icon prefab; the three boosters have no entry in this
        // dictionary.
        CurrencyIconPrefabs.Add(CurrencyID.Emblems, "Magic_Coin_1_Root");
        CurrencyIconPrefabs.Add(CurrencyID.Stone, "Stone_1_Root");
        CurrencyIconPrefabs.Add(CurrencyID.Premium, "Premium_1_Root");
        CurrencyIconPrefabs.Add(CurrencyID.Energy, "Energy_1");
        CurrencyIconPrefabs.Add(CurrencyID.Life, "Icon_Currency_Life");
    }
    #endregion

    #region NewGame
    /// <summary>
    /// Applies starting amounts as deltas on top of the current balances, with isNewGame true. That
    /// flag only affects Energy: it skips the fullness check and the cap clamp, so the starting
    /// energy count is kept even if it exceeds the cap. Other currencies are still clamped to their
    /// caps. Both regeneration timers are restarted afterward.
    /// </summary>
    public static void SetNewGameData()
    {
        if (DEBUG.PrintSaveLoadMessages)
            Globals.LogUnityMessage("Setting New Game Data for all currencies.");

        UpdateCurrencyAmount(CurrencyID.Emblems, CurrencyNewGameAmounts[CurrencyID.Emblems], true);
        UpdateCurrencyAmount(CurrencyID.Stone, CurrencyNewGameAmounts[CurrencyID.Stone], true);
        UpdateCurrencyAmount(CurrencyID.Premium, CurrencyNewGameAmounts[CurrencyID.Premium], true);
        UpdateCurrencyAmount(CurrencyID.Energy, CurrencyNewGameAmounts[CurrencyID.Energy], true);
        UpdateCurrencyAmount(CurrencyID.Life, CurrencyNewGameAmounts[CurrencyID.Life], true);
        // Boosters use the k_Booster_Initial_Value fields directly instead of
        // CurrencyNewGameAmounts. The values match unless those fields change after Init.
        UpdateCurrencyAmount(CurrencyID.Booster_Shovel, Currencies.k_Booster_Initial_Value_Shovel, true);
        UpdateCurrencyAmount(CurrencyID.Booster_Bomb, Currencies.k_Booster_Initial_Value_Bomb, true);
        UpdateCurrencyAmount(CurrencyID.Booster_Swapper, Currencies.k_Booster_Initial_Value_Swapper, true);

        s_nextEnergyTime    = new TimeStamp(k_energyEveryNSeconds);
        s_nextLifeTime      = new TimeStamp(k_lifeEveryNSeconds);
        // The external currency manager is reset last, after local amounts and timers are set.
        BrataRen.MergeDragons.GGCurrencyManager.SetNewGameData();
    }
    /// <summary>
    /// Zeroes the one balance before crediting its starting amount, so the result is the new-game
    /// value clamped to the cap. For example, Stone with cap 20 ends at 20, not 30. Unlike
    /// SetNewGameData, isNewGame is not passed, so Energy is also clamped here.
    /// </summary>
    public static void SetNewGameData_IndividualCurrency(CurrencyID currencyType)
    {
        if (DEBUG.PrintSaveLoadMessages)
            Globals.LogUnityMessage("Setting New Game Data for: " + currencyType + " --> " + CurrencyNewGameAmounts[currencyType]);

        CurrencyAmounts[currencyType] = 0;
        UpdateCurrencyAmount(currencyType, CurrencyNewGameAmounts[currencyType]);
    }
    #endregion

    /// <summary>
    /// Gets the number of energy appointments the player has passed since the last load.
    /// Each of these appointments is worth a certain amount of energy.
    /// </summary>
    public static void UpdateEnergyFromAppointment()
    {
        // If the timer was never loaded, the code reports an error, starts a fresh appointment and
        // credits nothing for this call.
        if (s_nextEnergyTime == null)
        {
            GuiManager.ErrorMessage("Trying to update energy based on time since last login, but s_nextEnergyTime is null. It should have been loaded.");
            s_nextEnergyTime = new TimeStamp(k_energyEveryNSeconds);    // Allow the game to continue even if this isn't loaded.
            return;
        }

        // Counts how many regeneration periods have passed since the appointment. Each one is
        // worth one energy.
        int numCyclesPassed = s_nextEnergyTime.Appointment_GetElapsedCycles(k_energyEveryNSeconds, true);

        // The credit goes through UpdateCurrencyAmount, so energy that would pass the cap is
        // dropped. For example, with cap 10, energy 8 and 5 cycles, energy becomes 10.
        if (numCyclesPassed > 0)
        {
            // Add the same number of energy as appointments.
            Credit(CurrencyID.Energy, numCyclesPassed, BrataRen.MergeDragons.EnumEconEarnType.TIME_PASS, null);
        }
        else if (numCyclesPassed < 0)
        {
            GuiManager.ErrorMessage("Energy Appointment wants to credit the player with negative energy. Something is wrong!");
        }
    }
    /// <summary>
    /// The 'Life' currency is deprecated; this only logs a warning.
    /// </summary>
    public static void UpdateLifeFromAppointment()
    {
        Debug.LogWarning("'Life' currency is deprecated!");
    }
    /// <summary>
    /// Checks if a Currency type is currently maxed out based on the cap that currency has set.
    /// </summary>
    /// <param name="currencyType"></param>
    /// <returns></returns>
    public static bool IsFull(CurrencyID currencyType)
    {
        // True when the amount is at or above the cap, including amounts pushed over the cap by
        // SetCurrencyAmount with forceUlt.
        return CurrencyAmounts[currencyType] >= CurrencyCaps[currencyType];
    }
    public static bool CanAfford(CurrencyID currencyType, int cost)
    {
        // Premium is treated as unaffordable whenever Game.CanMakePurchase is false, whatever the
        // balance.
        if (currencyType == CurrencyID.Premium && !Game.CanMakePurchase())
            return false;

        return CurrencyAmounts[currencyType] >= cost;
    }
    /// <summary>
    /// Properly updates a currency amount (Deducts or Credits) based on the cap restrictions.
    /// <para>Input value represents a DELTA not an absolute amount of currency. This is because of the potential for Currency caps.</para>
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="delta"></param>
    /// <returns>If its greater than 0, this is the amount of currency that has overflowed the cap if you credited delta into it.</returns>
    public static int UpdateCurrencyAmount(CurrencyID currency, int delta, bool isNewGame = false)
    {
        // Steps: reject positive deltas into full non-Premium currencies, add the delta, floor the
        // result at 0, then handle cap overflow. The return value is how much of a positive delta
        // did not fit, or 0 otherwise.
        int current = CurrencyAmounts[currency];
        int currentEnergy = current; //Backup of Current Energy if it's overfilled.


        // New-game Energy skips the fullness check. Otherwise, a positive delta into a full
        // non-Premium currency is returned whole as overflow and nothing changes. Premium never
        // counts as full here.
        if (isNewGame && currency == CurrencyID.Energy)
        {
        }
        else if (currency != CurrencyID.Premium && delta > 0 && Currencies.IsFull(currency))
        {
            return delta;
        }

        // Negative deltas only subtract and floor at zero. For example, Stone 5 minus 8 gives 0,
        // and the cap is never consulted.
        current += delta;

        if (current < 0)
            current = 0;

        int overSize = 0;
        // Overflow handling only applies when crediting pushes the amount above the cap.
        if (delta > 0 && current > CurrencyCaps[currency])
        {
            // For Premium the cap is raised to the new amount, so the overflow stays 0.
            if (currency == CurrencyID.Premium)
            {
                // Raise the cap to allow for the new amount.
                CurrencyCaps[currency] = current;
            }
            else
            {
                // New-game Energy keeps the full summed amount above the cap, with no overflow
                // reported.
                if (currency == CurrencyID.Energy && isNewGame == true)
                {
                }
                else
                {
                    // When energy was already above the cap before this credit, the credit is
                    // ignored and the earlier overfilled amount is kept, capped at
                    // k_MAX_OVERFILLED_ENERGY.
                    if (currency == CurrencyID.Energy && currentEnergy > CurrencyCaps[currency])
                    {
                        if (currentEnergy > k_MAX_OVERFILLED_ENERGY)
                        {
                            GuiManager.ErrorMessage("Loaded Chalices are greater than the allowed amount: " + k_MAX_OVERFILLED_ENERGY + ". Resetting to " + k_MAX_OVERFILLED_ENERGY);
                            current = k_MAX_OVERFILLED_ENERGY;
                            overSize = 0;
                        }
                        else
                        {
                            current = currentEnergy;
                            overSize = 0;
                        }
                    }
                    else
                    {
                        // Normal case, for example Stone cap 100, current 90, delta 30: current
                        // 120 is clamped to 100 and 20 is returned as overflow.
                        overSize = current - CurrencyCaps[currency];
                        current = CurrencyCaps[currency];
                    }
                }
            }
        }

        // The balance is stored before the UI refresh, so a failure in the refresh cannot undo the
        // change.
        CurrencyAmounts[currency] = current;

        // Exceptions from the shop UI refresh are recorded and swallowed, so callers still receive
        // the overflow value.
        try
        {
            UpdateShopPips();
            UpdateShopBanners();
        }
        catch (Exception e)
        {
            Globals.RecordException(e);
        }

        // Callers such as Credit pass this overflow back to their own callers.
        return overSize;
    }
    /// <summary>
    /// Refreshes the count buttons and pips on the shop, build and timed shop menus. It does
    /// nothing outside a level or home, on a completed level, or on the world map scene.
    /// </summary>
    public static void UpdateShopPips()
    {
        // Game.Instance.CurrentLevel is dereferenced without a null check here, unlike the guard
        // in UpdateShopBanners.
        if (!Game.InLevelOrHome || Game.Instance.CurrentLevel.State == LevelStateID.Complete || Game.Instance.m_currentScene == SceneID.Scene_WorldMap)
            return;

        Component_NGUI_ShopMenu.RefreshShopCountButtonAndPips();
        Component_NGUI_BuildMenu.RefreshBuildCountButtonAndPips();
        Component_NGUI_TimedShopMenu.RefreshCountButtonAndPips();
    }
    /// <summary>
    /// Shows the egg and build spend banners when Emblems or Stone are full in a home area. Banners
    /// are only shown here, never hidden.
    /// </summary>
    public static void UpdateShopBanners()
    {
        if (!Game.InLevelOrHome || Game.Instance.CurrentLevel?.State == LevelStateID.Complete)
            return;

        // Update "Spend" banners
        if (IsFull(CurrencyID.Emblems) && Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Obj_EggButtonSpendBannerTransitioner.Show();
        }

        if (IsFull(CurrencyID.Stone) && Game.InAHomeArea && Singleton<InLevel_UIEventHandler>.Exists)
        {
            Singleton<InLevel_UIEventHandler>.Instance.Obj_BuildButtonSpendBannerTransitioner.Show();
        }
    }
    /// <summary>
    /// Charges an amount of a certain currency. Stripped of Cap checking and metrics
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="delta"></param>
    public static void Charge(CurrencyID currency, int delta)
    {
        // Subtracting through UpdateCurrencyAmount floors the balance at zero, and cap logic never
        // applies to negative deltas.
        UpdateCurrencyAmount(currency, -delta);

        if (currency == CurrencyID.Premium)
        {
            // The gem counter adds the requested amount, even when the balance was smaller and was
            // floored at zero.
            InnerMetrics.GemsSpent += delta;
        }
    }

    /// <summary>
    /// Charges (Deducts) a certain currency type for an amount. Allows specifying the type of thing you are charging for.
    /// </summary>
    /// <param name="i_currency"></param>
    /// <param name="i_delta"></param>
    /// <param name="i_creditType"></param>
    /// <param name="i_source"></param>
    /// <param name="i_itemIID"></param>
    /// <param name="i_objectName"></param>
    /// <param name="i_objectFID"></param>
    public static void Charge(CurrencyID i_currency, int i_delta, BrataRen.MergeDragons.EnumEconSpendType i_creditType, MatchObjectDefinition i_source = null, long i_itemIID = -1 /*used for iids*/, string i_objectName = null /*used for iids*/, string i_objectFID = null /*used for iids*/)
    {
        // Charge
        Charge(i_currency, i_delta);

        // Get the Current Level ID. If we're not in a level, pass a default value
        string levelID = (Game.Instance.CurrentLevel == null) ? string.Empty : Game.Instance.CurrentLevel.ID;

        // Send analytics
        BrataRen.MergeDragons.GGAnalyticsHelper.SendEconSpendEvent(i_currency, i_creditType, levelID, i_source, i_itemIID, i_delta, i_objectName, i_objectFID);
    }
    /// <summary>
    /// Properly credits a certain currency for an amount. Stripped of metrics
    /// </summary>
    /// <param name="currency"></param>
    /// <param name="delta"></param>
    public static int Credit(CurrencyID currency, int delta)
    {
        // Goes through the same cap and overflow rules, and returns the amount that did not fit
        // under the cap.
        return UpdateCurrencyAmount(currency, delta);
    }
    /// <summary>
    /// Properly credits a certain currency for an amount. Allows specifying how the currency was obtained.
    /// </summary>
    /// <param name="i_currency"></param>
    /// <param name="i_delta"></param>
    /// <param name="i_creditType"></param>
    /// <param name="i_source"></param>
    /// <param name="i_premiumPackDef"></param>
    public static int Credit(CurrencyID i_currency, int i_delta, BrataRen.MergeDragons.EnumEconEarnType i_creditType, DrawnObject i_source = null, PremiumCurrencyPackDefinition i_premiumPackDef = null, UnityEngine.Purchasing.Product i_product = null, BrataRen.MergeDragons.MDCRMOffer offer = null)
    {
        // Currency
        int currentOverflow = Credit(i_currency, i_delta);

        // Get the Current Level ID. If we're not in a level, pass a default value
        String levelID = (Game.Instance.CurrentLevel == null) ? string.Empty : Game.Instance.CurrentLevel.ID;

        // Get the Current Destination (transactionItem) - Source will act as gem pack purchases
        String destinationID = (i_source != null) ? i_source.GUID_String : String.Empty;

        // Get the the source type - From where are they earning the currency. Start with bucket itemID
        var sourceID = default(object);
        if (i_creditType == EnumEconEarnType.CRM_CODE_REDEEM || i_creditType == EnumEconEarnType.CRM_CODE_REDEEM)
        {
            // Using its own Crm code redeem
        }
        else if (i_source != null)
        {
            sourceID = i_source.Definition;
        }

        /////////////////////////////////////////////////////////////////////////////////////
        // Keep track of how many coins we earn in a level.
        if (i_currency == CurrencyID.Emblems)
        {
            // These level stats count credit calls, one per call, not the amount credited.
            LevelUtils.Stats.coinsEarned++;
        }

        // Keep track of how many gems we earn in a level.
        else if (i_currency == CurrencyID.Premium)
        {
            LevelUtils.Stats.gemsEarned++;
        }

        // Keep track of how many stones we earn in a level.
        else if (i_currency == CurrencyID.Stone)
        {
            LevelUtils.Stats.stonesEarned++;
        }

        // Keep track of how many lives we earn in a level.
        else if (i_currency == CurrencyID.Life)
        {
            LevelUtils.Stats.lifeEarned++;
        }
        /////////////////////////////////////////////////////////////////////////////////////

        return currentOverflow;
    }
    /// <summary>
    /// Fills a certain currency to its cap.
    /// </summary>
    /// <param name="currency"></param>
    public static void Fill(CurrencyID currency)
    {
        // Tops the currency up to its cap. When the amount is already at or above the cap
        // (possible after forceUlt), delta is zero or negative and nothing happens.
        int delta = CurrencyCaps[currency] - CurrencyAmounts[currency];
        if (delta <= 0)
            return;

        Credit(currency, delta);
    }
    /// <summary>
    /// Fills a certain currency to its cap. Allows specifying the source of the currency.
    /// </summary>
    /// <param name="currency"></param>
    public static void Fill(CurrencyID currency, BrataRen.MergeDragons.EnumEconEarnType i_creditType, DrawnObject i_source)
    {
        // Same top-up as the overload above, but credits through the analytics-aware Credit with
        // the given earn type and source.
        int delta = CurrencyCaps[currency] - CurrencyAmounts[currency];
        if (delta <= 0)
            return;

        Credit(currency, delta, i_creditType, i_source);
    }
    /// <summary>
    /// Used by all the currency properties. Unknown IDs produce an error message and read as 0
    /// instead of throwing.
    /// </summary>
    public static int GetCurrencyAmount(CurrencyID currencyType)
    {
        if (CurrencyAmounts.ContainsKey(currencyType))
            return CurrencyAmounts[currencyType];

        // Any ID not added in Init reaches this branch.
        GuiManager.ErrorMessage("Unhandled Currency type in Currencies::GetCurrencyAmount() >> " + currencyType);
        return 0;
    }

    //Error msg popups when user tries navigate into other areas with no enough gems. 
    private static bool _openUberShopAfterComplete;
    private static bool _openCRMOfferAfterComplete;
    /// <summary>
    /// The flag is stored in a static field because the modal's close callback takes no arguments
    /// and reads it later. A second call before the modal closes overwrites it.
    /// </summary>
    public static void ShowNotEnoughPremiumCurrency(bool openUberShopAfterComplete = false)
    {
        _openUberShopAfterComplete = openUberShopAfterComplete;

        // When purchases are not allowed, a different message is shown with no close callback, so
        // the premium menu never opens on this path.
        if (Game.CanMakePurchase() == false)
        {
            PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(ScriptLocalization.Script.Dialog_CannotSpendGemsChild_Title, ScriptLocalization.Script.Dialog_CannotSpendGemsChild_Body), PopupAdditionMode.STACK);
            return;
        }
        
        string title = ScriptLocalization.Script.Dialog_NotEnoughGems_Title;
        string body = ScriptLocalization.Script.Dialog_NotEnoughGems_Body;
        string buttonLabel = ScriptLocalization.Script.Button_Hail;

        bool includeGemSprite = true;

        // Closing this modal runs NotEnoughPremiumCurrency_ModalClosedCallback, which opens the
        // premium currency menu.
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body, buttonLabel, includeGemSprite, NotEnoughPremiumCurrency_ModalClosedCallback, null), PopupAdditionMode.STACK);
    }
    /// <summary>
    /// Opens the premium currency menu with the stored flag. When the flag is set, it then closes
    /// the uber shop through the level UI handler, which must exist at that point.
    /// </summary>
    public static void NotEnoughPremiumCurrency_ModalClosedCallback()
    {
        Component_NGUI_PremiumCurrencyMenu.TriggerMenu(_openUberShopAfterComplete);
        if (_openUberShopAfterComplete)
        {
            Singleton<InLevel_UIEventHandler>.Instance.UberShop.CloseShopClicked();
        }
    }

    #region Cheat Codes
    // Raises cap - due to cheat codes, currency amount sometimes exceeds cap
    public static void SetCurrencyAmount(CurrencyID currencyType, int newAmount, bool forceUlt)
    {
        // Sets an absolute amount instead of a delta. Negative values become 0. Above the cap,
        // Premium raises its cap, other currencies clamp to the cap when forceUlt is false, and
        // keep the over-cap value when forceUlt is true.
        if (CurrencyAmounts.ContainsKey(currencyType))
        {
            if (newAmount < 0)
            {
                GuiManager.ErrorMessage("Can't have a negative amount of currency: " + currencyType + " value requested: " + newAmount);
                newAmount = 0;
            }
            else if (newAmount > CurrencyCaps[currencyType])
            {
                // For example, Premium cap 500 with a request of 800 sets the cap to 800 and the
                // amount to 800.
                if (currencyType == CurrencyID.Premium)
                {
                    CurrencyCaps[CurrencyID.Premium] = newAmount;
                }
                else if(!forceUlt)
                {
                    newAmount = CurrencyCaps[currencyType];
                    GuiManager.ErrorMessage("Requesting a currency amount of : " + currencyType + " that exceeds the current cap: " + CurrencyCaps[currencyType]);
                }
            }

            // Unlike UpdateCurrencyAmount, the UI refresh below is not wrapped in a try/catch.
            CurrencyAmounts[currencyType] = newAmount;
            UpdateShopPips();
            UpdateShopBanners();
        }
        else
        {
            GuiManager.ErrorMessage("Unhandled Currency type in Currencies::GetCurrencyAmount() >> " + currencyType);
        }
    }
    #endregion

    #region Instantaneous Changes
    public static void UpdateCurrencyCap(CurrencyID currency, int delta, bool decreaseCurrencyIfCapSinksBelowIt)
    {
        // Moves the cap by delta, but never below the base storage amount. For example, base 80,
        // cap 100 and delta -30 give 80, not 70.
        int newCap = CurrencyCaps[currency];
        newCap += delta;

        if (newCap < Globals.CurrencyBaseStorageAmounts[currency])
        {
            GuiManager.ErrorMessage("Trying to reduce currency cap below the base starting value: " + currency + ". Request cap: " + newCap);
            newCap = Globals.CurrencyBaseStorageAmounts[currency];
        }
        // Only a shrinking cap can cut the balance, and only when the caller asks for it and the
        // currency is not Premium. For example, cap 100 to 70 with 90 held sets the amount to 70.
        if (delta < 0)
        {
            if (decreaseCurrencyIfCapSinksBelowIt && currency != CurrencyID.Premium && GetCurrencyAmount(currency) > newCap)
            {
                // This runs before the new cap is stored, so SetCurrencyAmount compares against
                // the old, larger cap. Because newCap is at or below the old cap here, the amount
                // is set to newCap without clamping.
                SetCurrencyAmount(currency, newCap, false);
            }
        }

        if (DEBUG.PrintCurrencyCapUpdates)
        {
            Globals.LogUnityMessage(currency + " >> Old Cap: " + CurrencyCaps[currency] + " New Cap: " + newCap);
        }

        // Stored last so the debug log above can still print the old cap.
        CurrencyCaps[currency] = newCap;
    }
    /// <summary>
    /// Only ever raises a cap, never lowers it. A value at or below the current cap is ignored.
    /// </summary>
    public static void MakeSureCapIsAtLeast(CurrencyID currency, int cap)
    {
        if (cap <= CurrencyCaps[currency]) return;

        CurrencyCaps[currency] = cap;
    }
    #endregion

    #region Other Functionality
    public static void DEBUG_CheatCapTo(CurrencyID currency, int cap)
    {
        // Writes the cap directly, skipping the base-storage floor that UpdateCurrencyCap applies.
        CurrencyCaps[currency] = cap;

        // The balance is pulled down to the new cap for every currency except Premium, which may
        // stay above it.
        if (GetCurrencyAmount(currency) > cap && currency != CurrencyID.Premium)
        {
            SetCurrencyAmount(currency, cap, false);
        }
    }
    //  Energy
    public static void ShowRefillEnergyDialog()
    {
        // No dialog when energy is already full, which also avoids a zero or negative refill
        // price.
        if (Currencies.IsFull(CurrencyID.Energy)) return;

        // Refill Energy
        string title        = ScriptLocalization.Script.Dialog_RefillChalices_Title;
        string body         = ScriptLocalization.Script.Dialog_RefillChalices_Body;
        CurrencyID cost_cur = CurrencyID.Premium;
        // The price shown here is computed when the dialog opens. The confirm callback computes it
        // again when it runs.
        int cost_amt        = Currencies.CostToRefillEnergy;
        bool hasDismiss     = true;
        bool hasLaterButton = false;
        System.Action confirmClickedCB = Currencies.Event_EnergyRefillPurchaseRequested;

        PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(title, body, cost_cur, cost_amt, hasDismiss, null, hasLaterButton, confirmClickedCB, null), PopupAdditionMode.STACK);
    }
    /// <summary>
    /// Plays the need-chalices sound and shows the same refill offer as ShowRefillEnergyDialog,
    /// plus a cancel path that may offer a trip to camp.
    /// </summary>
    public static void ShowNotEnoughEnergyDialog(int energyNeeded)
    {
        if (Currencies.IsFull(CurrencyID.Energy)) return;

        // The sound plays only when the dialog will actually show, because of the full-energy
        // check above.
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_ShowNeedChalices, 1f);

        // Refill Energy
        string title = ScriptLocalization.Script.Dialog_NotEnoughChalices_Title;
        string body = ScriptLocalization.Script.Dialog_NotEnoughChalices_BodyA + "\n" + ScriptLocalization.Script.Dialog_NotEnoughChalices_BodyB;
        CurrencyID cost_cur = CurrencyID.Premium;
        int cost_amt = Currencies.CostToRefillEnergy;
        bool hasDismiss = true;
        bool hasLaterButton = false;
        System.Action confirmClickedCB = Currencies.Event_EnergyRefillPurchaseRequested;
        System.Action cancelClickedCB = Currencies.Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog;

        PopupManager.Show(ModalDialogDefinition.Presets.PurchaseConfirmation(title, body, cost_cur, cost_amt, hasDismiss, null, hasLaterButton, confirmClickedCB, cancelClickedCB), PopupAdditionMode.STACK);
    }
    /// <summary>
    /// Runs when the player declines the refill. It offers a shortcut to camp only in the world and
    /// only when camp is unlocked.
    /// </summary>
    public static void Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog()
    {
        // If we're not in the world for some reason don't care, don't bother.
        if (!Game.InWorld) return;

        // If the player doesn't have camp unlocked for some reason, don't bother.
        if (!Game.Instance.IsCampUnlocked())
            return;

        // Ask the player if they want to go to camp
        string title = ScriptLocalization.Script.Dialog_NoEnergy_ShortcutToCamp_Header;
        string body = ScriptLocalization.Script.Dialog_NoEnergy_ShortcutToCamp_Body;
        string buttonLabel = ScriptLocalization.Script.Button_PlayCamp;
        bool hasDismiss = true;
        // The definition is looked up by key in MatchObjectDefinition.Definitions for the button.
        MatchObjectDefinition buttonMobDef = MatchObjectDefinition.Definitions["Tutorial_GoToCamp"];
        bool hasLaterButton = false;
        PopupManager.Show(ModalGeneric1ButtonDefinition.Presets.Simple1Button(title, body, buttonLabel, hasDismiss, buttonMobDef, hasLaterButton, null, Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog_PressedPlayCamp), PopupAdditionMode.STACK);
    }
    /// <summary>
    /// Loads the home scene; the false argument is passed through as-is.
    /// </summary>
    public static void Event_BuyEnergyCancelledAfterNotEnoughEnergyDialog_PressedPlayCamp()
    {
        Game.Instance.Request_LoadHome(false);
    }
    public static void Event_EnergyRefillPurchaseRequested()
    {
        // Double check the player actually has enough to cover it.
        int amt = Currencies.CostToRefillEnergy;
        // The price is captured before Fill, because after Fill CostToRefillEnergy would read 0.
        // The check is repeated here because balances can change between opening the dialog and
        // confirming it.
        if (!Currencies.CanAfford(CurrencyID.Premium, amt))
        {
            GuiManager.ErrorMessage("Somehow confirmed a Chalice purchase when the player can't afford it. Cost: " + CostToRefillEnergy + " " + CurrencyID.Premium);
            return;
        }

        // Refill energy
        Currencies.Fill(CurrencyID.Energy, BrataRen.MergeDragons.EnumEconEarnType.BUY_ENERGY, null);

        // Sound
        Singleton<AudioManager>.Instance.Play(Singleton<AudioManager>.Instance.SFX_RefillEnergy, 1f);

        // Particle Effect that indicates refilling - Do a reverted sweep in the target of the refill
        GameObject spawnRef = Game.InLevelOrHome ? Singleton<InLevel_UIEventHandler>.Instance.Obj_ChaliceIcon : Singleton<WorldMap_UIEventHandler>.Instance.ChaliceObj;

        // The particle target is the chalice icon of the level UI or the world map UI, depending
        // on the scene. Particles are skipped when there is no target or no UIWidget on it.
        UIWidget uiWidg = null;
        if (spawnRef != null)
        {
            uiWidg = spawnRef.GetComponent<UIWidget>();
        }

        if (uiWidg != null)
            Globals.CreateParticlesOverUI("ParticleRoot_ChalicePurchase", uiWidg, spawnRef);

        // Deduct premium currency.
        Currencies.Charge(CurrencyID.Premium, amt, BrataRen.MergeDragons.EnumEconSpendType.BUY_ENERGY, null);

        // Save
        BrataRen.MergeDragons.GGSaveLoad.SaveEssentials();

        // Metrics
        Track.SpendGems(Game.Instance.m_currentScene.ToString(), amt, "Refill Chalices");
        // Order of steps: energy is filled, then Premium is charged with the captured price, then
        // the essentials are saved, and the metrics are sent last.
        Track.SpendGems_RefillChalices(amt);
    }

    /// <summary>
    /// Turns an amount of Stone or Emblems into reward prefabs, using the collectible objects of
    /// the matching category. In a home area they are spawned as one loot orb; elsewhere they are
    /// queued as saved bring-home rewards.
    /// </summary>
    public static void CreateCurrencyInCamp(CurrencyID type, int amount)
    {
        // Zero or negative amounts are rejected with an error before any work is done.
        if (amount <= 0)
        {
            GuiManager.ErrorMessage("CreateCurrencyInCamp() has requested value of " + amount);
            return;
        }

        if (type != CurrencyID.Stone && type != CurrencyID.Emblems)
        {
            GuiManager.ErrorMessage("Only Coins and Stone are supported by CreateCurrencyInCamp()");
            return;
        }

        // Only Emblems and Stone reach this point, because of the type check above; the final else
        // only lets the compiler see categoryID assigned.
        CategoryID categoryID;
        if (type == CurrencyID.Emblems)
        {
            categoryID = CategoryID.Coins;
        }
        else if (type == CurrencyID.Stone)
        {
            categoryID = CategoryID.StoneBricks;
        }
        else return;

        // Maps each positive strength to a prefab name. When several definitions share a strength,
        // the first one met in the definitions enumeration wins.
        Dictionary<int, string> strengthToPrefabDict = new Dictionary<int, string>();
        foreach (MatchObjectDefinition mobDef in MatchObjectDefinition.Definitions.Values)
        {
            int strength = (int)mobDef.GetStrength();
            if (strength <= 0) continue;
            if (!mobDef.HasCategory(categoryID)) continue;
            if (strengthToPrefabDict.ContainsKey(strength)) continue;

            strengthToPrefabDict[strength] = mobDef.PrefabName;
        }

        // Gather the rewards
        List<string> rewards = GetCurrencyRewards(strengthToPrefabDict, amount);

        // An empty list, for example when no definition matches the category, creates no orb and
        // saves nothing.
        if (rewards.Count == 0)
        {
            //Edge Case: Dont need to spawn a level up orb if amount of stone/coins in bring home is 0. 
            return;
        }
        else if (Game.InAHomeArea)
        {
            // The first (strongest) reward creates the orb, and every remaining reward is added to
            // that same orb as extra treasure.
            string chosenReward = rewards[0];
            rewards.RemoveAt(0);

            DrawnObject levelUpOrb = LootOrb.Create(chosenReward);
            LootOrb lootOrb = levelUpOrb.GetComponent<LootOrb>();
            foreach (string reward in rewards)
            {
                lootOrb.AddTreasure(reward);
            }

            // Put the orb in the center of the screen
            levelUpOrb.SetRootPosition(GuiManager.GetScreenCenterInWorldSpace());
            levelUpOrb.UpdateZ(true);
        }
        else
        {
            // Outside a home area each reward prefab is saved separately, for later collection at
            // home.
            foreach (string reward in rewards)
            {
                SaveLoad.AddItemToSavedBringHomeRewards(reward);
            }
        }
    }

    /// <summary>
    /// Greedy breakdown from the highest strength down. For example, strengths 50, 10 and 1 with
    /// target 73 give one 50, two 10s and three 1s, which is six prefab names.
    /// </summary>
    public static List<string> GetCurrencyRewards(Dictionary<int, string> currencyToPrefabDict, int targetCurrency)
    {
        List<string> rewards = new List<string>();

        List<int> strengths = currencyToPrefabDict.Keys.ToList();
        // Subtracting v1 from v2 sorts the strengths in descending order.
        strengths.Sort((v1, v2) => v2 - v1);

        foreach (int strength in strengths)
        {
            // Integer division gives how many of this piece fit into what is left.
            int count = targetCurrency / strength;
            for (int i = 0; i < count; i++)
            {
                rewards.Add(currencyToPrefabDict[strength]);
            }

            // The remainder carries over to the next smaller strength. Without a strength of 1,
            // some value can be left unrepresented: strengths 50 and 10 with target 73 give 50,
            // 10, 10 and 3 left over.
            targetCurrency = targetCurrency % strength;

            if (targetCurrency == 0)
                break;
        }

        // The list is empty when the dictionary is empty or when the target is smaller than every
        // strength.
        return rewards;
    }

    #endregion
}
