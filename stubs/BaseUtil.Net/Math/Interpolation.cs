// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Math
{
    /// <summary>
    /// Interpolation between known points.
    /// </summary>
    public static class Interpolation
    {
        /// <summary>
        /// Linear interpolation through two points.
        /// </summary>
        public static class Linear
        {
            /// <summary>
            /// The value at <paramref name="x"/> of the line through (<paramref name="x1"/>, <paramref name="y1"/>) and
            /// (<paramref name="x2"/>, <paramref name="y2"/>); <paramref name="y1"/> when the two x are equal.
            /// </summary>
            public static double Evaluate(double x1, double y1, double x2, double y2, double x)
            {
                if (x1.Equals(x2))
                {
                    return y1;
                }

                return y1 + (y2 - y1) * (x - x1) / (x2 - x1);
            }
        }
    }
}
