// Stand-in for SRF.SRFIListExtensions (SRDebugger's list helpers).
using System.Collections.Generic;

namespace SRF
{
    public static class SRFIListExtensions
    {
        // Removes and returns the last item.
        public static T PopLast<T>(this IList<T> list)
        {
            T item = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return item;
        }

        // A random item of the list, drawn by the engine's Random.
        public static T Random<T>(this IList<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
