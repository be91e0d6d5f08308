// Stand-in for UltrasoundFoundation, the maker's ultrasound library, which can't be had: a small working replacement.
using System;
using System.Globalization;
using BaseUtil.Net.Unit;

namespace UltrasoundFoundation
{
    /// <summary>
    /// Converts ultrasound times and distances into each other. A value is described by its unit, its
    /// <see cref="PathCorrectionType"/> (one-way path or full round trip) and its <see cref="AngleCorrectionType"/>
    /// (along the beam, or projected on the depth axis). Every value is brought to the one-way path along the beam:
    /// a full round trip is halved, a projected value divided by the cosine of the angle; times and distances turn
    /// into each other through the velocity (distance = velocity × time); then the target's description is applied
    /// the other way. Values of other quantities, or plain numbers, only change unit.
    /// </summary>
    public static class ConversionUtils
    {
        /// <summary>
        /// Tells whether values in <paramref name="sourceUnit"/> convert into <paramref name="targetUnit"/>: units of
        /// one quantity, a time and a distance (through a velocity), or a plain number on either side.
        /// </summary>
        public static bool IsConversionPossible(UnitType sourceUnit, UnitType targetUnit)
        {
            UnitCategory source = sourceUnit.GetUnitTypeCategory();
            UnitCategory target = targetUnit.GetUnitTypeCategory();
            return source == target || source == UnitCategory.None || target == UnitCategory.None || (IsSoundPath(source) && IsSoundPath(target));
        }

        /// <summary>
        /// Converts a time or distance into a time or distance, both along the beam and one-way
        /// (distance = velocity × time).
        /// </summary>
        public static double Convert(this double value, UnitType sourceUnit, UnitType targetUnit, double velocity, UnitType velocityUnit)
        {
            return Convert(value, sourceUnit, PathCorrectionType.None, AngleCorrectionType.None, targetUnit, PathCorrectionType.None, AngleCorrectionType.None, velocity, velocityUnit, 0, UnitType.Degree);
        }

        /// <summary>Converts a value from one description into another (see <see cref="ConversionUtils"/>).</summary>
        /// <param name="value">The value, in <paramref name="sourceUnit"/>.</param>
        /// <param name="sourceUnit">The unit of <paramref name="value"/>.</param>
        /// <param name="sourcePathCorrection">Whether <paramref name="value"/> is a one-way path or a round trip.</param>
        /// <param name="sourceAngleCorrection">Whether <paramref name="value"/> is along the beam or projected.</param>
        /// <param name="targetUnit">The unit of the result.</param>
        /// <param name="targetPathCorrection">Whether the result is a one-way path or a round trip.</param>
        /// <param name="targetAngleCorrection">Whether the result is along the beam or projected.</param>
        /// <param name="velocity">The sound velocity, in <paramref name="velocityUnit"/>.</param>
        /// <param name="velocityUnit">The unit of <paramref name="velocity"/> (metres per second when not a velocity unit).</param>
        /// <param name="angle">The refracted angle, in <paramref name="angleUnit"/>.</param>
        /// <param name="angleUnit">The unit of <paramref name="angle"/> (degrees when not an angle unit).</param>
        /// <returns>The converted value, in <paramref name="targetUnit"/>.</returns>
        public static double Convert(this double value, UnitType sourceUnit, PathCorrectionType sourcePathCorrection, AngleCorrectionType sourceAngleCorrection,
            UnitType targetUnit, PathCorrectionType targetPathCorrection, AngleCorrectionType targetAngleCorrection,
            double velocity, UnitType velocityUnit, double angle, UnitType angleUnit)
        {
            UnitCategory sourceCategory = sourceUnit.GetUnitTypeCategory();
            UnitCategory targetCategory = targetUnit.GetUnitTypeCategory();
            if (!IsSoundPath(sourceCategory) || !IsSoundPath(targetCategory))
            {
                return UnitUtils.Convert(value, sourceUnit, targetUnit);
            }

            double cosine = Math.Cos(ToRadians(angle, angleUnit));

            // The one-way path along the beam, in seconds or metres as the source is.
            double oneWay = UnitUtils.Convert(value, sourceUnit, BaseUnit(sourceCategory));
            if (sourcePathCorrection == PathCorrectionType.FullPath)
            {
                oneWay /= 2;
            }

            if (sourceAngleCorrection == AngleCorrectionType.RefractedAngle)
            {
                oneWay /= cosine;
            }

            if (sourceCategory != targetCategory)
            {
                double metresPerSecond = velocityUnit.GetUnitTypeCategory() == UnitCategory.Velocity ? UnitUtils.Convert(velocity, velocityUnit, UnitType.MeterPerSecond) : velocity;
                oneWay = sourceCategory == UnitCategory.Time ? oneWay * metresPerSecond : oneWay / metresPerSecond;
            }

            if (targetAngleCorrection == AngleCorrectionType.RefractedAngle)
            {
                oneWay *= cosine;
            }

            if (targetPathCorrection == PathCorrectionType.FullPath)
            {
                oneWay *= 2;
            }

            return UnitUtils.Convert(oneWay, BaseUnit(targetCategory), targetUnit);
        }

        /// <summary>
        /// Gets the factor that turns a value of the source description into the target description (the
        /// conversion of 1; every conversion is proportional).
        /// </summary>
        public static double GetConversionFactor(UnitType sourceUnit, PathCorrectionType sourcePathCorrection, AngleCorrectionType sourceAngleCorrection,
            UnitType targetUnit, PathCorrectionType targetPathCorrection, AngleCorrectionType targetAngleCorrection,
            double velocity, UnitType velocityUnit, double angle, UnitType angleUnit)
        {
            return Convert(1.0, sourceUnit, sourcePathCorrection, sourceAngleCorrection, targetUnit, targetPathCorrection, targetAngleCorrection, velocity, velocityUnit, angle, angleUnit);
        }

        /// <summary>Gets the factor of <see cref="GetConversionFactor"/> as a <typeparamref name="T"/>.</summary>
        public static T GetConversionFactor<T>(UnitType sourceUnit, PathCorrectionType sourcePathCorrection, AngleCorrectionType sourceAngleCorrection,
            UnitType targetUnit, PathCorrectionType targetPathCorrection, AngleCorrectionType targetAngleCorrection,
            double velocity, UnitType velocityUnit, double angle, UnitType angleUnit)
        {
            double factor = GetConversionFactor(sourceUnit, sourcePathCorrection, sourceAngleCorrection, targetUnit, targetPathCorrection, targetAngleCorrection, velocity, velocityUnit, angle, angleUnit);
            return (T)System.Convert.ChangeType(factor, typeof(T), CultureInfo.InvariantCulture);
        }

        private static bool IsSoundPath(UnitCategory category)
        {
            return category == UnitCategory.Time || category == UnitCategory.Distance;
        }

        private static UnitType BaseUnit(UnitCategory category)
        {
            return category == UnitCategory.Time ? UnitType.Second : UnitType.Meter;
        }

        private static double ToRadians(double angle, UnitType angleUnit)
        {
            return angleUnit.GetUnitTypeCategory() == UnitCategory.Angle ? UnitUtils.Convert(angle, angleUnit, UnitType.Radian) : angle * Math.PI / 180;
        }
    }
}
