// Stand-in for Area730.Notifications (Android local notifications, a device service): scheduling logs to the console.
using System;

namespace Area730.Notifications
{
    public class Notification
    {
        public int Id;
        public string Title, Body, SmallIcon, LargeIcon;
        public TimeSpan Delay;
        public bool AlertOnlyOnce, AutoCancel;
    }

    public class NotificationBuilder
    {
        readonly Notification m_n;

        public NotificationBuilder(int id, string title, string body) { m_n = new Notification { Id = id, Title = title, Body = body }; }

        public NotificationBuilder setAlertOnlyOnce(bool alertOnce) { m_n.AlertOnlyOnce = alertOnce; return this; }
        public NotificationBuilder setAutoCancel(bool autoCancel) { m_n.AutoCancel = autoCancel; return this; }
        public NotificationBuilder setDelay(TimeSpan delay) { m_n.Delay = delay; return this; }
        public NotificationBuilder setLargeIcon(string largeIcon) { m_n.LargeIcon = largeIcon; return this; }
        public NotificationBuilder setSmallIcon(string smallIcon) { m_n.SmallIcon = smallIcon; return this; }
        public Notification build() { return m_n; }
    }

    public static class AndroidNotifications
    {
        public static void setUnityClass(string className) { }
        public static void scheduleNotification(Notification notification)
        {
            Console.WriteLine("[Notifications] #" + notification.Id + " in " + notification.Delay + ": " + notification.Title + " - " + notification.Body);
        }
        public static void cancelAll() { Console.WriteLine("[Notifications] cancel all"); }
        public static void clearAll() { Console.WriteLine("[Notifications] clear all"); }
    }
}
