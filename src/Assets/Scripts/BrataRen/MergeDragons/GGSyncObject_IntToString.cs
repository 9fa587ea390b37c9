/*
 * Caches decimal strings for 0 through 99 so the integer-key overloads of GGSyncObject can look up
 * common keys without allocating a new string each time.
 */
using System.Collections.Generic;


namespace BrataRen.MergeDragons
{
    public static class IntToString
    {
        private static List<string> _keys;
        static IntToString()
        {
            _keys = new List<string>(100);
            for (int i = 0; i < 100; ++i)
            {
                _keys.Add(i.ToString());
            }
        }

        /// <summary>
        /// Example: Get(7) returns the cached "7", while Get(-1) or Get(150) fall back to a freshly
        /// formatted string with the same text.
        /// </summary>
        public static string Get(int n)
        {
            if (n < 0 || n >= 100)
            {
                return n.ToString();
            }
            else
            {
                return _keys[n];
            }
        }
    }
}
