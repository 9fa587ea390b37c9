using System;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Helpers for UTC dates
    /// </summary>
    public static class GGDate
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc); // Unix Epoch is defined to be at midnight UTC, Jan 1, 1970

        public static DateTime FromUnixTime(long unixTimeInSeconds)
		{
            // The result keeps DateTimeKind.Utc. For example, 86400 gives one day after the epoch,
            // and negative input gives earlier dates.
            return Epoch.AddSeconds(unixTimeInSeconds);
        }

        /// <summary>
        /// Wrap call to DateTime.UtcNow() in a function to mock it out for testing
        /// </summary>
        public static DateTime UtcNow()
        {
            return DateTime.UtcNow;
        }
    }
}
