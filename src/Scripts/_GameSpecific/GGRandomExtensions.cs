/*
 * Picks a uniformly random element. The int Range upper bound is exclusive, and an empty list
 * throws on list[0].
 */
using System.Collections.Generic;
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public static class GGRandomExtensions
    {
        public static T Random<T>(this List<T> list)
        {
            return list[UnityEngine.Random.Range(0, list.Count)];
        }
    }
}
