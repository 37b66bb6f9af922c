using UnityEngine;

namespace DesktopEditor.Scripts.Utility.CacheRecalculation
{
    public static class FloatExtensions
    {
        /// <summary>Whether two sizes are the same within float precision (Mathf.Approximately).</summary>
        public static bool ApproximatelyEquals(this float value, float other) => Mathf.Approximately(value, other);
    }
}
