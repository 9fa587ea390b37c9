/*
 * Sends one-time milestone analytics events through LorraVex.GetAnalytics(): day-7 and day-30
 * retention on launch, first purchase, selected level completions, home unlock, early chest
 * openings with gems, and reaching dragon power 30. Each event is guarded by a flag on
 * InnerMetrics that is set right after sending, so every event fires at most once for as long as
 * those flags persist. The class holds no state of its own, so each hook only acts when the game
 * calls it at the matching moment.
 */
using BrataRen.Framework.Services.Analytics;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class AdjustEvents
    {
        //-----------------------------------------------------------------------------------------------
        // OnLaunch 
        // Pretend Adjust is just another analytics manager and use a function that is sure to be called on 
        // app launch as a hook to give our analytics wrapper a chance to do its thing.
        //-----------------------------------------------------------------------------------------------
        public static void OnLaunch()
        {
            // Seconds since the first session, truncated to an int, turned into a TimeSpan.
            // TotalDays is fractional: 648000 seconds gives 7.5 days.
            System.TimeSpan timeSinceInstall = new System.TimeSpan(0, 0, (int)(TimeStamp.Current - InnerMetrics.FirstSession));
            double totalTimeSinceInstall = timeSinceInstall.TotalDays;

            if (!InnerMetrics.eventSentDay7)
            {
                // The window is [7, 8) days. If the app isn't launched during that day, the flag
                // stays false but the event is never sent.
                if (7 <= totalTimeSinceInstall && totalTimeSinceInstall < 8)
                {
                    LorraVex.GetAnalytics().TrackEvent(EVENT__DAY_7);
                    InnerMetrics.eventSentDay7 = true;
                }
            }

            if (!InnerMetrics.eventSentDay30)
            {
                if (30 <= totalTimeSinceInstall && totalTimeSinceInstall < 31)
                {
                    LorraVex.GetAnalytics().TrackEvent(EVENT__DAY_30);
                    InnerMetrics.eventSentDay30 = true;
                }
            }
        }

        //-----------------------------------------------------------------------------------------------
        // OnPurchase 
        // Sends the first purchase event.
        //-----------------------------------------------------------------------------------------------
        public static void OnPurchase()
        {
            // force this through to adjust.
            if (!InnerMetrics.eventSentFirstPurchase)
            {
                // Sent only when the count is exactly 1. If the hook first runs when the count is
                // already 2, no event is sent.
                if (InnerMetrics.NumPurchasesMade == 1)
                {
                    LorraVex.GetAnalytics().TrackEvent(EVENT__FIRST_PURCHASE);
                    InnerMetrics.eventSentFirstPurchase = true;
                }
            }
        }

        //-----------------------------------------------------------------------------------------------
        // On Level Complete
        //-----------------------------------------------------------------------------------------------
        private const string ID_LEVEL_1 = "Level_Start_1";
        /// <summary>
        /// Each constant ties a milestone name to a specific level ID; for example, the level-5
        /// milestone is Level_Grasslands_1.
        /// </summary>
        private const string ID_LEVEL_5 = "Level_Grasslands_1";
        private const string ID_LEVEL_10 = "Level_Grasslands_6";
        private const string ID_LEVEL_15 = "Level_Outskirts_1";
        private const string ID_LEVEL_20 = "Level_Outskirts_6";
        private const string ID_LEVEL_30 = "Level_Grove_7";
        private const string ID_LEVEL_30_CHALLENGE = "Level_Grove_7_Challenge1";
        private const string ID_LEVEL_100 = "Level_Isles_2";
        private const string ID_LEVEL_100_CHALLENGE = "Level_Isles_2_Challenge1";

        /// <summary>
        /// Each check is independent, and a given levelId can match at most one milestone.
        /// </summary>
        public static void OnLevelComplete(string levelId)
        {
            // sanity check background protection...
            if (!InnerMetrics.eventSentLevel1Complete && levelId.Equals(ID_LEVEL_1))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_1_COMPLETE);
                InnerMetrics.eventSentLevel1Complete = true;
            }

            if (!InnerMetrics.eventSentLevel5Complete && levelId.Equals(ID_LEVEL_5))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_5_COMPLETE);
                InnerMetrics.eventSentLevel5Complete = true;
            }

            if (!InnerMetrics.eventSentLevel10Complete && levelId.Equals(ID_LEVEL_10))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_10_COMPLETE);
                InnerMetrics.eventSentLevel10Complete = true;
            }

            if (!InnerMetrics.eventSentLevel15Complete && levelId.Equals(ID_LEVEL_15))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_15_COMPLETE);
                InnerMetrics.eventSentLevel15Complete = true;
            }

            if (!InnerMetrics.eventSentLevel20Complete && levelId.Equals(ID_LEVEL_20))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_20_COMPLETE);
                InnerMetrics.eventSentLevel20Complete = true;
            }

            // Either the normal or the challenge version of the level counts, whichever is
            // completed first.
            if (!InnerMetrics.eventSentLevel30Complete
                && (levelId.Equals(ID_LEVEL_30) || levelId.Equals(ID_LEVEL_30_CHALLENGE)))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_30_COMPLETE);
                InnerMetrics.eventSentLevel30Complete = true;
            }

			if (!InnerMetrics.eventSentLevel100Complete
                && (levelId.Equals(ID_LEVEL_100) || levelId.Equals(ID_LEVEL_100_CHALLENGE)))
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__LEVEL_100_COMPLETE);
                InnerMetrics.eventSentLevel100Complete = true;
            }
        }

        public static void OnHomeUnlock()
        {
            // Fires on the first call only.
            if (!InnerMetrics.eventSentHomeUnlocked)
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__HOME_UNLOCKED);
                InnerMetrics.eventSentHomeUnlocked = true;
            }
        }

        public static void OnChestOpenedWithGem()
        {
            // The counter rises on every call, even after both events have been sent or the window
            // has passed.
            InnerMetrics.ChestOpenWithGem++;

            System.TimeSpan timeSinceInstall = new System.TimeSpan(0, 0, (int)(TimeStamp.Current - InnerMetrics.FirstSession));
            double totalTimeSinceInstall = timeSinceInstall.TotalDays;

            // Needs at least 5 gem-opened chests within the first 3 days. Example: a 5th chest at
            // day 2.9 sends the event; if it first reaches 5 at day 3.2, the event never fires.
            if (!InnerMetrics.EventSent5PlusChestsOpenedWithGem
                && totalTimeSinceInstall <= 3
                && InnerMetrics.ChestOpenWithGem >= 5)
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__CHEST_OPEN5PLUS);
                InnerMetrics.EventSent5PlusChestsOpenedWithGem = true;
            }

            if (!InnerMetrics.EventSent7PlusChestsOpenedWithGem
                && totalTimeSinceInstall <= 3
                && InnerMetrics.ChestOpenWithGem >= 7)
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__CHEST_OPEN7PLUS);
                InnerMetrics.EventSent7PlusChestsOpenedWithGem = true;
            }
        }

        public static void OnDragonPowerIncrease(int value)
        {
            // Needs an exact match, so a jump from 29 straight to 31 never sends this event.
            if (!InnerMetrics.eventSentDragonPower30Reached && value == 30)
            {
                LorraVex.GetAnalytics().TrackEvent(EVENT__30_DRAGON_POWER);
                InnerMetrics.eventSentDragonPower30Reached = true;
            }
        }
            
        // --- Specific Event IDs ---
        public const string EVENT__DAY_30 = "event_day_30";
        /// <summary>
        /// These strings are sent verbatim as the event names.
        /// </summary>
        public const string EVENT__DAY_7 = "event_day_7";
        public const string EVENT__FIRST_PURCHASE = "event_first_purchase";
        public const string EVENT__LEVEL_1_COMPLETE = "event_level_1_complete";
        public const string EVENT__LEVEL_5_COMPLETE = "event_level_5_complete";
        public const string EVENT__LEVEL_10_COMPLETE = "event_level_10_complete";
        public const string EVENT__LEVEL_15_COMPLETE = "event_level_15_complete";
        public const string EVENT__LEVEL_20_COMPLETE = "event_level_20_complete";
        public const string EVENT__LEVEL_30_COMPLETE = "event_level_30_complete";
        public const string EVENT__LEVEL_100_COMPLETE = "event_level_100_complete";
        public const string EVENT__HOME_UNLOCKED = "event_home_unlocked";
        public const string EVENT__CHEST_OPEN5PLUS = "event_chest_open5plus";
        public const string EVENT__CHEST_OPEN7PLUS = "event_chest_open7plus";
        public const string EVENT__30_DRAGON_POWER = "event_30_dragon_power";
    }
}
