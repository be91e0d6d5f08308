// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Unit
{
    /// <summary>
    /// Converts values between units. Units of one <see cref="UnitCategory"/> convert by their factors; amplitudes
    /// also convert to and from decibels (20·log10 of the ratio). A unit of category <see cref="UnitCategory.None"/>
    /// is a plain number: converting from or to it leaves the value as it is. Other conversions are not supported.
    /// </summary>
    public static class UnitUtils
    {
        /// <summary>Gets the quantity that <paramref name="unit"/> measures.</summary>
        public static UnitCategory GetUnitTypeCategory(this UnitType unit)
        {
            Describe(unit, out UnitCategory category, out _);
            return category;
        }

        /// <summary>Tells whether values in <paramref name="sourceUnit"/> convert into <paramref name="targetUnit"/>.</summary>
        public static bool IsConversionPossible(UnitType sourceUnit, UnitType targetUnit)
        {
            return GetUnitTypeCategory(sourceUnit) == GetUnitTypeCategory(targetUnit);
        }

        /// <summary>
        /// Gets the factor that turns a value in <paramref name="sourceUnit"/> into <paramref name="targetUnit"/>.
        /// </summary>
        /// <exception cref="NotSupportedException">The units do not convert, or not by a factor (decibels).</exception>
        public static double GetConversionFactor(UnitType sourceUnit, UnitType targetUnit)
        {
            if (IsPlainConversion(sourceUnit, targetUnit))
            {
                return 1.0;
            }

            if (sourceUnit == UnitType.Decibel || targetUnit == UnitType.Decibel)
            {
                throw new NotSupportedException($"No conversion factor between {sourceUnit} and {targetUnit}: decibels are logarithmic.");
            }

            return Scale(1.0, sourceUnit, targetUnit);
        }

        /// <summary>Converts <paramref name="value"/> from <paramref name="sourceUnit"/> into <paramref name="targetUnit"/>.</summary>
        /// <exception cref="NotSupportedException">The units measure different quantities.</exception>
        public static double Convert(this double value, UnitType sourceUnit, UnitType targetUnit)
        {
            if (IsPlainConversion(sourceUnit, targetUnit))
            {
                return value;
            }

            if (sourceUnit == UnitType.Decibel || targetUnit == UnitType.Decibel)
            {
                double ratio = sourceUnit == UnitType.Decibel ? System.Math.Pow(10.0, value / 20.0) : Scale(value, sourceUnit, UnitType.Ratio);
                return targetUnit == UnitType.Decibel ? 20.0 * System.Math.Log10(ratio) : Scale(ratio, UnitType.Ratio, targetUnit);
            }

            return Scale(value, sourceUnit, targetUnit);
        }

        /// <summary>Converts <paramref name="value"/> from <paramref name="sourceUnit"/> into <paramref name="targetUnit"/>.</summary>
        /// <exception cref="NotSupportedException">The units measure different quantities.</exception>
        public static float Convert(this float value, UnitType sourceUnit, UnitType targetUnit)
        {
            return (float)Convert((double)value, sourceUnit, targetUnit);
        }

        /// <summary>
        /// Tells whether the value stays as it is (same unit, or a plain number on either side); throws when the
        /// units measure different quantities.
        /// </summary>
        private static bool IsPlainConversion(UnitType sourceUnit, UnitType targetUnit)
        {
            UnitCategory sourceCategory = GetUnitTypeCategory(sourceUnit);
            UnitCategory targetCategory = GetUnitTypeCategory(targetUnit);
            if (sourceUnit == targetUnit || sourceCategory == UnitCategory.None || targetCategory == UnitCategory.None)
            {
                return true;
            }

            if (sourceCategory != targetCategory)
            {
                throw new NotSupportedException($"Cannot convert {sourceUnit} ({sourceCategory}) into {targetUnit} ({targetCategory}).");
            }

            return false;
        }

        private static double Scale(double value, UnitType sourceUnit, UnitType targetUnit)
        {
            Describe(sourceUnit, out _, out double sourceFactor);
            Describe(targetUnit, out _, out double targetFactor);
            if (targetFactor == sourceFactor)
            {
                return value;
            }

            // One operation by an exact ratio of the two factors keeps round figures round (2 us -> 2000 ns).
            return sourceFactor > targetFactor ? value * (sourceFactor / targetFactor) : value / (targetFactor / sourceFactor);
        }

        /// <summary>
        /// The category of a unit and its size in the category's reference unit (nanometre, picosecond, micrometre
        /// per second, degree, hertz, percent...), chosen so that the usual units are whole numbers.
        /// </summary>
        private static void Describe(UnitType unit, out UnitCategory category, out double factor)
        {
            switch (unit)
            {
                case UnitType.Meter: category = UnitCategory.Distance; factor = 1e9; return;
                case UnitType.Centimeter: category = UnitCategory.Distance; factor = 1e7; return;
                case UnitType.Millimeter: category = UnitCategory.Distance; factor = 1e6; return;
                case UnitType.Micrometer: category = UnitCategory.Distance; factor = 1e3; return;
                case UnitType.Inch: category = UnitCategory.Distance; factor = 25.4e6; return;
                case UnitType.Mil: category = UnitCategory.Distance; factor = 25.4e3; return;

                case UnitType.Second: category = UnitCategory.Time; factor = 1e12; return;
                case UnitType.Millisecond: category = UnitCategory.Time; factor = 1e9; return;
                case UnitType.Microsecond: category = UnitCategory.Time; factor = 1e6; return;
                case UnitType.Nanosecond: category = UnitCategory.Time; factor = 1e3; return;
                case UnitType.Full: category = UnitCategory.Time; factor = 1e2; return;

                case UnitType.MeterPerSecond: category = UnitCategory.Velocity; factor = 1e6; return;
                case UnitType.MillimeterPerSecond: category = UnitCategory.Velocity; factor = 1e3; return;
                case UnitType.MillimeterPerMicrosecond: category = UnitCategory.Velocity; factor = 1e9; return;
                case UnitType.InchPerMicrosecond: category = UnitCategory.Velocity; factor = 25.4e9; return;
                case UnitType.InchPerSecond: category = UnitCategory.Velocity; factor = 25.4e3; return;

                case UnitType.Degree: category = UnitCategory.Angle; factor = 1.0; return;
                case UnitType.Radian: category = UnitCategory.Angle; factor = 180.0 / System.Math.PI; return;

                case UnitType.Hertz: category = UnitCategory.Frequency; factor = 1.0; return;
                case UnitType.Kilohertz: category = UnitCategory.Frequency; factor = 1e3; return;
                case UnitType.Megahertz: category = UnitCategory.Frequency; factor = 1e6; return;

                case UnitType.Percent: category = UnitCategory.Amplitude; factor = 1.0; return;
                case UnitType.Ratio: category = UnitCategory.Amplitude; factor = 100.0; return;
                case UnitType.Decibel: category = UnitCategory.Amplitude; factor = double.NaN; return;

                case UnitType.PulsePerMeter: category = UnitCategory.StepsPerDistance; factor = 1.0; return;
                case UnitType.StepPerMillimeter: category = UnitCategory.StepsPerDistance; factor = 1e3; return;
                case UnitType.StepPerInch: category = UnitCategory.StepsPerDistance; factor = 1.0 / 0.0254; return;

                case UnitType.MillimeterPerMegapulse: category = UnitCategory.DistancePerStep; factor = 1.0; return;
                case UnitType.MicroMeterPerStep: category = UnitCategory.DistancePerStep; factor = 1e3; return;
                case UnitType.CentiMeterPerStep: category = UnitCategory.DistancePerStep; factor = 1e7; return;

                case UnitType.AttenuationDecibelPerMeter: category = UnitCategory.AttenuationPerDistance; factor = 1.0; return;
                case UnitType.AttenuationDecibelPerInch: category = UnitCategory.AttenuationPerDistance; factor = 1.0 / 0.0254; return;
                case UnitType.AttenuationCoefficient: category = UnitCategory.AttenuationPerDistance; factor = 1e3; return;

                case UnitType.DecibelPerMicrosecond: category = UnitCategory.AttenuationPerTime; factor = 1.0; return;
                case UnitType.RadianPerMillimeterRev: category = UnitCategory.AnglePerDistance; factor = 1.0; return;
                case UnitType.Density: category = UnitCategory.Density; factor = 1.0; return;
                case UnitType.Count: category = UnitCategory.Count; factor = 1.0; return;

                default: category = UnitCategory.None; factor = 1.0; return;
            }
        }
    }
}
