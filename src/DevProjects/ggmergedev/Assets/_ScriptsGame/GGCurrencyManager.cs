using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGCurrencyManager
    {
        // Enum for currency ids accessible throughout the game
        public enum GGCurrencyId
        {
            EventCurrency,
        }

        /// <summary>
        /// Static, so values persist for the whole process until OnLoad or SetNewGameData sets them
        /// again.
        /// </summary>
        private static Dictionary<GGCurrencyId, GGCurrency> currencies = new Dictionary<GGCurrencyId, GGCurrency>();

        /// <summary>
        /// Must run before Get, Adjust or TryAdjust, which throw for a currency that has not been
        /// set.
        /// </summary>
        public static void OnLoad(SaveData_PlayerData data)
        {
            // Load currencies from save
            SetCurrency(GGCurrencyId.EventCurrency, data.eventCurrencyValue);
        }

        public static void OnSave(SaveData_PlayerData data)
        {
            // Save currencies to player data save
            data.eventCurrencyValue = GetCurrencyValue(GGCurrencyId.EventCurrency);
        }

        public static void SetNewGameData()
        {
            SetCurrency(GGCurrencyId.EventCurrency, 0);
        }

        // Create and set the global currency. This should be the way to initialize a currency, and only done once.
        public static void SetCurrency(GGCurrencyId currencyId, int value)
        {
            // A repeat call overwrites Value and keeps the existing MaxValue.
            if (!currencies.ContainsKey(currencyId))
                currencies.Add(currencyId, new GGCurrency(value));
            else
                currencies[currencyId].Value = value;
        }

        // Get the value of a currency
        public static int GetCurrencyValue(GGCurrencyId currencyId)
        {
            if (!currencies.ContainsKey(currencyId))
                throw new Exception(string.Format("Currency {0} not set", currencyId));

            return currencies[currencyId].Value;
        }

        // Adjust a currency's value without checks on limit. Use this to perform actions such as rewarding the user
        public static void AdjustCurrency(GGCurrencyId currencyId, int valueDelta)
        {
            if (!currencies.ContainsKey(currencyId))
                throw new Exception(string.Format("Currency {0} not set", currencyId));

            // No bounds are applied, so the value can go below zero.
            currencies[currencyId].Value += valueDelta;
        }
        // Adjust a currency's value while checking for the limit. Use this when performing buy/sell transactions wherein the user should not gain/lose more than possible
        public static bool TryAdjustCurrency(GGCurrencyId currencyId, int valueDelta)
        {
            if (!currencies.ContainsKey(currencyId))
                throw new Exception(string.Format("Currency {0} not set", currencyId));

            // Make sure we aren't going below 0
            int newValue = currencies[currencyId].Value + valueDelta;
            if (newValue < 0) return false;

            // If we don't have an upper bound (no max value), we don't need to go through with the upper bound check
            if (currencies[currencyId].MaxValue <= 0)
            {
                currencies[currencyId].Value += valueDelta;
                return true;
            }

            // Make sure that we aren't going over the maximum
            if (newValue > currencies[currencyId].MaxValue) return false;

            currencies[currencyId].Value += valueDelta;
            return true;
        }
    }

    public class GGCurrency
    {
        public int Value;
        public int MaxValue; // If the value is zero or negative then no Max exists

        /// <summary>
        /// The default of -1 means no maximum. SetCurrency never passes a maximum, so currencies
        /// created there have none.
        /// </summary>
        public GGCurrency(int value, int maxValue = -1)
        {
            this.Value = value;
            this.MaxValue = maxValue;
        }
    }
}
