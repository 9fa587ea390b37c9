using System;

namespace BrataRen.MergeDragons
{
    public static class GGDateTimeExtensions
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static double TotalSeconds(this DateTime dateTime)
        {
            return (dateTime.ToUniversalTime() - Epoch).TotalSeconds;
        }

        public static long ToEpochSeconds(this DateTime dateTime)
        {
            return (long)dateTime.TotalSeconds();
        }
    }
}
