/*
 * Schedules and cancels the game's Android local notifications, gated by a config feature flag and
 * a player toggle stored in the key-value DB. ScheduleNotifications is the entry point. When both
 * gates pass, it computes fire times for energy refill, retention reminders and dragon wake-up,
 * and sends each through ScheduleLocalNotification with a fixed id. OnLaunch re-registers for push
 * once for players who already had the toggle saved, and records that in a second DB key.
 * ToggleLocalNotifications flips the stored toggle and asks for permission only when it ends up
 * on.
 */
using Area730.Notifications;
using I2.Loc;
using System;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    // Handles scheduling and canceling notifications
    public class GGNotifications
    {
        private const string KEY__LOCAL_NOTIF = "local_notif_toggle";
        private const string KEY__MIGRATION = "local_notif_migration";

        public bool isLocalNotificationsOn
        {
            // Defaults to off when the key has never been written.
            get { return LorraVex.GetDB().GetBool(KEY__LOCAL_NOTIF, false); }
            set { LorraVex.GetDB().SetBool(KEY__LOCAL_NOTIF, value, true); }
        }

        public bool isPermissionGranted
        { get { return LorraVex.GetPushNotification().HasPermission(); } }

        public bool isFeatureEnabled
        { get { return MergeDragonsAppConfig.LOCAL_NOTIFICATIONS_ENABLED; } }

        // ********************
        //   PLATFORM AGNOSTIC
        // ********************

        public void AskForPermission()
        {
            if (!isFeatureEnabled)
                return;

            // Registers with the push service; whether permission was actually granted is read
            // separately through isPermissionGranted.
            LorraVex.GetPushNotification().Register();
        }

        // Checks whether the user has logged in using the pre-push notitifcations build
        public void OnLaunch()
        {
            // Migration only happens for players who already have the toggle key saved. Without
            // the key nothing is written, so this check repeats on every launch until the key
            // exists.
            bool hasKey = LorraVex.GetDB().HasKey(KEY__LOCAL_NOTIF);
            bool previouslyMigrated = LorraVex.GetDB().GetBool(KEY__MIGRATION, false);
            if (!previouslyMigrated)
            {
                if (hasKey)
                {
                    Debug.Log("[Notifications] Migrating user from previous provider");

                    //migrates the user to the new notfication system by asking for the permission again so the newly registered device gets the notifications
                    LorraVex.GetPushNotification().Register();

                    // Flags that user has been migrated to the new system
                    LorraVex.GetDB().SetBool(KEY__MIGRATION, true, true);
                }
            }
        }

        public void ToggleLocalNotifications()
        {
            if (!isFeatureEnabled)
                return;

            // Writes through the property, so the flipped value is persisted to the DB and read
            // back on the next line.
            isLocalNotificationsOn = !isLocalNotificationsOn;

            if (isLocalNotificationsOn)
                AskForPermission();
        }

        /// <summary>
        /// Each kind uses a fixed id: 1001 and 1002 for retention, 1003 for energy, 1004 for
        /// dragons.
        /// </summary>
        public void ScheduleNotifications()
        {
            //If local notifications are disabled we schedule nothing
            if (!isFeatureEnabled || !isLocalNotificationsOn)
                return;

            ScheduleChaliceNotification();
            ScheduleRetentionNotifications();
            ScheduleDragonSleepNotification();
        }

        public void ClearAllNotifications()
        {
            AndroidNotifications.cancelAll();
            AndroidNotifications.clearAll();
        }

        // ***********
        //   RETENTION
        // ***********

        private void ScheduleRetentionNotifications()
        {
            // Both reminders are timed from the moment of scheduling: one day and seven days
            // ahead.
            ScheduleLocalNotification(
                1001,
                ScriptLocalization.Script.Notifications_1Day_NoPlay,
                DateTime.Now.AddDays(1));

            ScheduleLocalNotification(
                1002,
                ScriptLocalization.Script.Notifications_7Days_NoPlay,
                DateTime.Now.AddDays(7));
        }

        // ***********
        //   CHALICE
        // ***********

        private void ScheduleChaliceNotification()
        {
            // Returns without scheduling when Energy has no cap or amount entry, which would
            // otherwise throw on the dictionary lookups below.
            if (!Currencies.CurrencyCaps.ContainsKey(CurrencyID.Energy) ||
            !Currencies.CurrencyAmounts.ContainsKey(CurrencyID.Energy)) { return; }

            int maxChalices = Currencies.CurrencyCaps[CurrencyID.Energy];
            int currentChalices = Currencies.CurrencyAmounts[CurrencyID.Energy];
            int toRefillChalices = maxChalices - currentChalices;
            // Nothing is scheduled when the amount is already at or above the cap.
            if (toRefillChalices > 0)
            {
                if (Currencies.s_nextEnergyTime != null)
                {
                    int secondsForOneEnergy = Currencies.s_nextEnergyTime.SecondsLeft;
                    int energyRegenRate = Currencies.k_energyEveryNSeconds;
                    // Time to full is the wait for the next point plus one full regen interval for
                    // each further point. For example, cap 10, amount 7, 120 seconds to the next
                    // point and 300 per point gives 120 + 2 × 300 = 720 seconds.
                    int secondsLeft = secondsForOneEnergy + ((toRefillChalices - 1) * energyRegenRate);
                    ScheduleLocalNotification(1003, ScriptLocalization.Script.Notifications_Energy_Full, DateTime.Now.AddSeconds(secondsLeft));
                }
            }
        }

        // ******
        //   DRAGONS SLEEP
        // ******

        private void ScheduleDragonSleepNotification()
        {
            // Works from the home level's saved data rather than live objects.
            SaveData_Level homeLevel = Level.LoadSaveFileWithID("Level_Home");
            if (homeLevel == null || homeLevel.m_drawnObjectsData == null)
                return;

            bool existsDragonSleeping = false;
            // Starts at int.MinValue so the first sleeping dragon's time always replaces it.
            int longestAwakeningTime = int.MinValue;

            for (int i = 0; i < homeLevel.m_drawnObjectsData.Count; ++i)
            {
                SaveData_DrawnObject drawnObjectToSave = homeLevel.m_drawnObjectsData[i];
                if (!drawnObjectToSave.m_exists_monsterHome)
                    continue;

                SaveData_MonsterHome monsterHomeToSave = drawnObjectToSave.m_monsterHomeComponent;
                bool existsApptForSleep = monsterHomeToSave.m_existsSleepAppt;
                // Homes without a sleep appointment or a definition are skipped and do not count
                // as a sleeping dragon.
                if (!existsApptForSleep || drawnObjectToSave.Definition == null || monsterHomeToSave.m_relaxerGuids == null)
                    continue;

                existsDragonSleeping = true;

                int sleepersCount = monsterHomeToSave.m_sleeperGuids.Count;
                float sleepTimeInSecs = drawnObjectToSave.Definition.FloatRegister2 * 60;

                // How many seconds will it take to wake the dragon?
                ulong sleepTimeInTimestampSeconds = monsterHomeToSave.m_sleepTimeAppointment.m_timestamp;
                ulong initialSleepTime = sleepTimeInTimestampSeconds - (ulong)new TimeStamp();

                int sleepersRemaining = Mathf.Clamp(sleepersCount - 1, 0, int.MaxValue);
                // Wake time is the seconds left on the current appointment plus one full sleep for
                // each remaining sleeper. For example, 600 seconds left, 3 sleepers and
                // FloatRegister2 of 5 minutes gives 600 + 2 × 300 = 1200 seconds. The clamp keeps
                // the extra at zero when the sleeper list is empty.
                int timeToWakeDragon = Mathf.CeilToInt((float)initialSleepTime + (sleepersRemaining * sleepTimeInSecs));

                if (timeToWakeDragon > longestAwakeningTime)
                    longestAwakeningTime = timeToWakeDragon;
            }

            // One notification covers all homes and is timed to the latest wake-up; a non-positive
            // time schedules nothing.
            if (!existsDragonSleeping || longestAwakeningTime <= 0)
                return;

            ScheduleLocalNotification(
                1004,
                ScriptLocalization.Script.Notifications_Dragons_Awake,
                DateTime.Now.AddSeconds((double)longestAwakeningTime));
        }

        private void ScheduleLocalNotification(int id, string text, DateTime fireTime)
        {
            // Set on every call, before the notification is built and scheduled.
            AndroidNotifications.setUnityClass("com.brataren.activity.UnityPlayerActivity");

            NotificationBuilder builder = new NotificationBuilder(id, "MergeDragons!", text)
                .setAlertOnlyOnce(true)
                .setAutoCancel(true)
                .setDelay(fireTime - DateTime.Now)
                .setLargeIcon("icon_512")
                .setSmallIcon("default_icon");

            AndroidNotifications.scheduleNotification(builder.build());
        }
    }
}
