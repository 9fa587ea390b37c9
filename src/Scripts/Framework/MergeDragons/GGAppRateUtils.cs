/*
 * Reports in-app review support; the only check always returns false.
 */
using UnityEngine;

namespace BrataRen.MergeDragons
{
    public class GGAppRateUtils
    {
        public GGAppRateUtils()
        {
        }

        public static bool SupportsInsideAppReview()
        {
            return false;
        }
    }
}
