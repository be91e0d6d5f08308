// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
namespace BaseUtil.Net.Math
{
    /// <summary>
    /// Converts angles between degrees and radians.
    /// </summary>
    public static class AngleConversion
    {
        /// <summary>
        /// Degrees to radians.
        /// </summary>
        public static double ConvertDegreesToRadians(double degrees)
        {
            return degrees * System.Math.PI / 180.0;
        }

        /// <summary>
        /// Radians to degrees.
        /// </summary>
        public static double ConvertRadiansToDegrees(double radians)
        {
            return radians * 180.0 / System.Math.PI;
        }
    }
}
