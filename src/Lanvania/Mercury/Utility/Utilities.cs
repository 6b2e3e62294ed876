using UnityEngine;
using UnityEngine.EventSystems;

namespace Lanvania.Mercury.Utility
{
    /// <summary>
    /// Small helpers shared by the reward scenes.
    /// </summary>
    public static class Utilities
    {
        private const float TOLERANCE = 0.0001f;

        /// <summary>
        /// True when the two values differ by less than a ten-thousandth, so values that differ
        /// only by rounding count as equal.
        /// </summary>
        public static bool ApproximatelyEqual(this float a, float b)
        {
            return Mathf.Abs(a - b) < TOLERANCE;
        }

        /// <summary>
        /// True while the pointer is over a UI element, so a click there is not also taken as a
        /// click on the world behind it.
        /// </summary>
        public static bool InputOverUI()
        {
            return EventSystem.current != null && EventSystem.current.IsPointerOverGameObject();
        }
    }
}
