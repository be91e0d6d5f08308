using BaseUtil.Net.Math;

namespace Minoza.Model.Tool
{
    /// <summary>
    /// Utility class for skew calculation.
    /// </summary>
    public static class SkewUtils
    {
        /// <summary>
        /// Checked if the skew belongs to index/scan aligned ranges.
        /// </summary>
        /// <param name="probeSkew"> Probe skew value to check.</param>
        /// <returns>
        /// True index aligned; otherwise, False.
        /// </returns>
        public static bool IsIndexAligned(double probeSkew)
        {
            // Angles in degrees. Values in [45, 135) and [225, 315) are index aligned, so 45 gives
            // true and 135 gives false. Angles are not normalized: negative values and values of
            // 360 or more fall through to false.
            if (probeSkew < 45)
            {
                return false;
            }
            if (probeSkew < 135)
            {
                return true;
            }
            if (probeSkew < 225)
            {
                return false;
            }
            if (probeSkew < 315)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Checks if the skew is perfectly aligned with the index axis.
        /// </summary>
        public static bool IsPerfectlyAlignedWithIndex(double probeSkew)
        {
            // Approximate equality tolerates small rounding errors around 90 and 270.
            return Comparison.AreApproximatelyEqual(probeSkew, 90)
                   || Comparison.AreApproximatelyEqual(probeSkew, 270);
        }

        /// <summary>
        /// Checks if the skew is configured on an inverted index axis.
        /// </summary>
        public static bool IsInvertedOnIndex(double probeSkew)
        {
            return Comparison.AreApproximatelyEqual(probeSkew, 180);
        }
    }
}
