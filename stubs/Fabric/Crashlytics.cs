// Stand-in for Fabric.Crashlytics.Crashlytics (the crash-report SDK): logs to the console, reports nothing.
using System;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Log(string message) { Console.WriteLine("[Crashlytics] " + message); }
        public static void SetKeyValue(string key, string value) { Console.WriteLine("[Crashlytics] " + key + " = " + value); }
        public static void SetUserIdentifier(string identifier) { Console.WriteLine("[Crashlytics] user " + identifier); }
        public static void RecordCustomException(string name, string reason, string stackTraceString)
        {
            Console.WriteLine("[Crashlytics] " + name + ": " + reason + Environment.NewLine + stackTraceString);
        }
    }
}
