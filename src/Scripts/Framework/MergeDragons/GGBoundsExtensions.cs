using UnityEngine;

namespace BrataRen.MergeDragons
{
    /// <summary>
    /// Utility extensions for Bounds struct.
    /// </summary>
    public static class GGBoundsExtensions
    {
        #region Public Methods

        /// <summary>
        /// Get a random 2D point inside the bounding box
        /// </summary>
        public static Vector2 RandomPoint(this Bounds bounds)
        {
            // Bounds min and max are Vector3; assigning them to Vector2 drops z. The float
            // Random.Range can return either end.
            Vector2 min = bounds.min;
            Vector2 max = bounds.max;
            return new Vector2(
                Random.Range(min.x,
                max.x),
                Random.Range(min.y,
                max.y));
        }

        #endregion
    }
}
