using System;
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Handler for requesting CRM for offers.
    /// </summary>
    public static class GGCRMOfferHelper
    {
        #region Public Fields

        /// <summary>
        /// Experiment setting name for triggering a dragon power based offer.
        /// </summary>
        public const string EXPERIMENT__DRAGON_POWER = "md_dragon_power_offer";

        /// <summary>
        /// Experiment setting name for triggering level complete offer.
        /// </summary>
        public const string EXPERIMENT__LEVEL_COMPLETE = "md_level_complete_offer";

        /// <summary>
        /// Experiment setting name for triggering loyalty offer.
        /// </summary>
        public const string EXPERIMENT__LOYALTY = "md_loyalty_offer";

        /// <summary>
        /// Experiment setting name for triggering welcome back based offer.
        /// </summary>
        public const string EXPERIMENT__WELCOME_BACK = "md_welcome_back_offer";

        /// <summary>
        /// Experiment setting name for triggering camp entry based offer.
        /// </summary>
        public const string EXPERIMENT__CAMP_ENTRY = "md_camp_entry_offer";

        #endregion

        #region Private Fields

        // offer attribute keys

        private const string ATTRIBUTE_KEY__DRAGON_POWER = "request.custom.dragon_power";
        /// <summary>
        /// These names are what the CRM request carries, so renaming a key changes what the service
        /// receives.
        /// </summary>
        private const string ATTRIBUTE_KEY__COMPLETED_LEVEL = "request.custom.completed_level";
        private const string ATTRIBUTE_KEY__DAY_COUNT = "request.custom.day_count";
        private const string ATTRIBUTE_KEY__ABSENT_DAY_COUNT = "request.custom.absent_day_count";
        private const string ATTRIBUTE_KEY__DID_PURCHASE_PL1 = "request.custom.did_purchase_pl1";
        private const string ATTRIBUTE_KEY__DID_PURCHASE_PL2 = "request.custom.did_purchase_pl2";
        private const string ATTRIBUTE_KEY__DID_PURCHASE_PL3 = "request.custom.did_purchase_pl3";
        private const string ATTRIBUTE_KEY__PAYER_USER = "request.custom.is_payer_user";
        private const string ATTRIBUTE_KEY__DOLLARS_SPENT = "request.custom.dollars_spent";
        private const string ATTRIBUTE_KEY__MOST_RECENT_SPEND = "request.custom.most_recent_spend";
        private const string ATTRIBUTE_KEY__SERVOGRAM_ID = "request.custom.servogram-id";
        private const string ATTRIBUTE_KEY__APP_VERSION = "request.client.appversion";
        private const string ATTRIBUTE_KEY__GEM_COUNT = "request.custom.gem_count";
        private const string ATTRIBUTE_KEY__USER_AGE = "request.custom.user_age";

        #endregion

        #region Private Methods

        /// <summary>
        /// Add all the generic data that we need to send at every request for an offer.
        /// </summary>
        /// <param name="i_eventDataMap">Map of the  data to append generic payload to</param>
        private static void addPayload(Dictionary<string, object> i_eventDataMap)
        {
            if (i_eventDataMap == null)
            {
                i_eventDataMap = new Dictionary<string, object>();
            }

            // Add throws on a repeated key, so callers must not put any of these payload keys into
            // the map beforehand.
            i_eventDataMap.Add(ATTRIBUTE_KEY__DRAGON_POWER, DrawnObject.TotalDragonPower);
            // A user counts as a payer once any gems were purchased or any purchase is counted.
            i_eventDataMap.Add(ATTRIBUTE_KEY__PAYER_USER, isPayerUser());
            i_eventDataMap.Add(ATTRIBUTE_KEY__DOLLARS_SPENT, InnerMetrics.DollarsSpentVerified);
            // Whole days since the last purchase, or -1 when there has never been one.
            i_eventDataMap.Add(ATTRIBUTE_KEY__MOST_RECENT_SPEND, getMostRecentSpend());
            i_eventDataMap.Add(ATTRIBUTE_KEY__SERVOGRAM_ID, LorraVex.GetUserService().GetUserID());
            i_eventDataMap.Add(ATTRIBUTE_KEY__APP_VERSION, Application.version);
            i_eventDataMap.Add(ATTRIBUTE_KEY__GEM_COUNT, Currencies.GetCurrencyAmount(CurrencyID.Premium));
            // Whole days since the first session, or 0 when none is recorded.
            i_eventDataMap.Add(ATTRIBUTE_KEY__USER_AGE, getDaysPassed());
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Request an offer from the CRM service based on the experiment setting and
        /// the user data attributes given in the data map
        /// </summary>
        public static void RequestDragonPowerOffer()
        {
            // no need to add additional data for this offer.
            // (addPayload() takes care of the only data that is sent for this offer)
            var map = new Dictionary<string, object>();

            // The payload is appended to the same map, so the keys this request adds must stay
            // distinct from the payload keys.
            addPayload(map);

            LorraVex.GetCRMOfferService().RequestOffer(EXPERIMENT__DRAGON_POWER, map, requireWelcompApproval: true);
        }

        /// <summary>
        /// Request an offer from the CRM service based on the experiment setting and
        /// the user data attributes given in the data map
        /// </summary>
        public static void RequestCampEntryOffer()
        {
            // The premium land purchase flags are sent alongside the common payload.
            var map = new Dictionary<string, object>() {
                { ATTRIBUTE_KEY__DID_PURCHASE_PL1, ShopSaveManager.DidPurchasePremiumLand },
                { ATTRIBUTE_KEY__DID_PURCHASE_PL2, ShopSaveManager.DidPurchasePremiumLand2 },
                { ATTRIBUTE_KEY__DID_PURCHASE_PL3, ShopSaveManager.DidPurchasePremiumLand3 }
            };

            addPayload(map);

            LorraVex.GetCRMOfferService().RequestOffer(EXPERIMENT__CAMP_ENTRY, map, requireWelcompApproval: true);
        }

        /// <summary>
        /// Request an offer from the CRM service based on the experiment setting and
        /// the user data attributes given in the data map
        /// </summary>
        /// <param name="completedLevel">Name of the level completed.</param>
        public static void RequestLevelCompletedOffer(string completedLevel)
        {
            var map = new Dictionary<string, object>() {
                { ATTRIBUTE_KEY__COMPLETED_LEVEL, completedLevel }
            };

            addPayload(map);

            // Level complete is the only request sent with requireWelcompApproval set to false.
            LorraVex.GetCRMOfferService().RequestOffer(EXPERIMENT__LEVEL_COMPLETE, map, requireWelcompApproval: false);
        }

        /// <summary>
        /// Request an offer from the CRM service based on the experiment setting and
        /// the user data attributes given in the data map
        /// </summary>
        /// <param name="currentLoginCount">Total number of unique days user has logged in till now.</param>
        public static void RequestLoyaltyOffer(string currentLoginCount)
        {
            // The count is passed through as the caller's string, without parsing.
            var map = new Dictionary<string, object>() {
                { ATTRIBUTE_KEY__DAY_COUNT, currentLoginCount }
            };

            addPayload(map);

            LorraVex.GetCRMOfferService().RequestOffer(EXPERIMENT__LOYALTY, map, requireWelcompApproval: true);
        }

        /// <summary>
        /// Request an offer from the CRM service based on the experiment setting and
        /// the user data attributes given in the data map
        /// </summary>
        /// <param name="currentDayCount">Day count since user has not opened the game.</param>
        public static void RequestWelcomeBackOffer(string currentDayCount)
        {
            var map = new Dictionary<string, object>() {
                { ATTRIBUTE_KEY__ABSENT_DAY_COUNT, currentDayCount }
            };

            addPayload(map);

            LorraVex.GetCRMOfferService().RequestOffer(EXPERIMENT__WELCOME_BACK, map, requireWelcompApproval: true);
        }

        /// <summary>
        /// Checks whether the user is payer user.
        /// </summary>
        private static bool isPayerUser()
        {
            // Logs the same expression the method returns, so both must be changed together.
            Debug.Log("[WellezoCRMServiceForOffer] Is payer user: " + (InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0));
            return InnerMetrics.GemsPurchased > 0 || InnerMetrics.NumPurchasesMade > 0;
        }

        /// <summary>
        /// Gets the most recent spend.
        /// </summary>
        private static int getMostRecentSpend()
        {
            if (InnerMetrics.MostRecentSpend == null)
            {
                return -1; // default value, can changed later.
            }

            ulong secondsSinceSpend = (ulong)TimeStamp.Current - (ulong)InnerMetrics.MostRecentSpend;

            // Seconds are truncated to whole days. For example, 200000 s is about 2.31 days, which
            // becomes 2.
            System.TimeSpan timeSpan = new System.TimeSpan(0, 0, (int)secondsSinceSpend);

            int numOfDays = (int)timeSpan.TotalDays;

            return numOfDays;
        }

        /// <summary>
        /// Gets the days passed.
        /// </summary>
        private static int getDaysPassed()
        {
            if (InnerMetrics.FirstSession == null)
            {
                return 0;
            }

            // Same day count as for the last purchase, measured from the first session.
            ulong secondsSinceFirstSession = (ulong)TimeStamp.Current - (ulong)InnerMetrics.FirstSession;

            System.TimeSpan timeSpan = new System.TimeSpan(0, 0, (int)secondsSinceFirstSession);

            int numOfDays = (int)timeSpan.TotalDays;

            return numOfDays;
        }

        #endregion
    }
}
