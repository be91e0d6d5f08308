/*
 * Provides amplitude helpers: scaling by a percentage mode with an upper cap, and removing a
 * reference gain given in decibels.
 */
using System;
using BaseUtil.Net.Math;

namespace Minoza.Model.Reading
{
    internal static class ReadingCalculationsUtils
    {
        private const double PercentageModeMaxValue = 800d;

        internal static double GetAmplitudeBasedOnPercentageMode(double baseAmplitude, double percentMode)
        {
            // Caps the result at 800: 50 at 200 percent gives 100, but 500 at 200 percent gives
            // 1000, which becomes 800.
            return Math.Min(baseAmplitude * percentMode / 100d, ReadingCalculationsUtils.PercentageModeMaxValue);
        }

        internal static double ApplyGainCorrectionToCScanAmplitude(this double cscanAmplitudeValue, double gainCorrection)
        {
            // A correction of zero leaves the value unchanged and skips the power calculation.
            if (Comparison.AreNotEqual(gainCorrection, 0d))
            {
                // Treats the correction as decibels of amplitude: 6 gives a factor of 10^(-0.3),
                // about 0.501, so 80 becomes about 40.
                cscanAmplitudeValue *= Math.Pow(10, -gainCorrection / 20);
            }
            return cscanAmplitudeValue;
        }

        internal static double GetGainCorrection(bool isReferenceGainActivated, double adjustmentGain)
        {
            // With the reference gain off, no correction applies, so
            // ApplyGainCorrectionToCScanAmplitude returns its input unchanged.
            return isReferenceGainActivated ? adjustmentGain : 0d;
        }
    }
}
