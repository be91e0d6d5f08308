// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Math
{
    /// <summary>
    /// Keeps values within limits.
    /// </summary>
    public static class Clipping
    {
        /// <summary>
        /// <paramref name="value"/> brought within [<paramref name="minimum"/>, <paramref name="maximum"/>].
        /// </summary>
        public static double Clip(this double value, double minimum, double maximum)
        {
            if (value < minimum)
            {
                return minimum;
            }

            return value > maximum ? maximum : value;
        }

        /// <summary>
        /// <paramref name="value"/> brought within [<paramref name="minimum"/>, <paramref name="maximum"/>].
        /// </summary>
        public static float Clip(float value, float minimum, float maximum)
        {
            if (value < minimum)
            {
                return minimum;
            }

            return value > maximum ? maximum : value;
        }
    }
}
