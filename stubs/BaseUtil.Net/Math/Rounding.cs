// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Math
{
    /// <summary>
    /// Rounds values to a multiple of a resolution.
    /// </summary>
    public static class Rounding
    {
        /// <summary>
        /// The multiple of <paramref name="resolution"/> nearest to <paramref name="value"/> (ties to even);
        /// <paramref name="value"/> itself when the resolution is not positive.
        /// </summary>
        public static double RoundToResolution(double value, double resolution)
        {
            if (!(resolution > 0))
            {
                return value;
            }

            return System.Math.Round(value / resolution) * resolution;
        }

        /// <summary>
        /// The multiple of <paramref name="resolution"/> nearest to <paramref name="value"/>, as the MXU 4.2 rounds:
        /// ties away from zero, after dropping the binary noise of the quotient (so 0.15 / 0.1 rounds up), and the
        /// result kept to the decimals of the resolution.
        /// </summary>
        public static double RoundToResolutionLikeMXU42(double value, double resolution)
        {
            if (!(resolution > 0))
            {
                return value;
            }

            double steps = System.Math.Round(value / resolution, 9, MidpointRounding.AwayFromZero);
            double rounded = System.Math.Round(steps, MidpointRounding.AwayFromZero) * resolution;
            int decimals = 0;
            while (decimals < 15 && System.Math.Abs(resolution * System.Math.Pow(10, decimals) - System.Math.Round(resolution * System.Math.Pow(10, decimals))) > 1e-9)
            {
                decimals++;
            }

            return System.Math.Round(rounded, decimals, MidpointRounding.AwayFromZero);
        }
    }
}
