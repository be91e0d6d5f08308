/*
 * Supplies per-unit defaults for numeric editing: a list of step sizes, one default step and a
 * count of decimal digits, each picked by a switch on UnitType. Units outside a switch throw
 * NotSupportedException, and the digit-count switch also covers Micrometers and
 * DecibelPerMicrosecond, which the increment methods reject. The overload taking a minimum builds
 * on the plain increment list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Unit;

namespace Minoza.Model.Tool
{
    internal static class UnitProperties
    {
        public static IReadOnlyCollection<double> GetDefaultIncrementList(UnitType unitType)
        {
            switch (unitType)
            {
                case UnitType.Decibel:
                case UnitType.Percentage:
                case UnitType.AttenuationDecibelPerMeter:
                case UnitType.AttenuationDecibelPerInch:
                    // Each call builds a new list, so callers never share one instance.
                    return new List<double> { 0.1, 1, 10 };
                case UnitType.Milliseconds:
                case UnitType.Microseconds:
                case UnitType.Nanoseconds:
                    // Time units start at 0.01, matching the 2 decimal digits returned by
                    // GetDefaultDecimalDigitCount.
                    return new List<double> { 0.01, 0.1, 1, 10 };
                case UnitType.MetersPerSecond:
                    // Velocity steps go down to 0.001, matching the 3 decimal digits given for
                    // meters per second.
                    return new List<double> { 0.001, 0.005, 0.05, 0.5, 1, 10 };
                case UnitType.Units:
                case UnitType.Millimeters:
                case UnitType.Meter:
                case UnitType.Inch:
                case UnitType.MillimetersPerSecond:
                case UnitType.Degree:
                    return new List<double> { 0.01, 0.1, 1, 5, 10, 50 };
                // The three frequency units use identical lists starting at 0.1, matching their
                // single decimal digit.
                case UnitType.Hertz:
                    return new List<double> { 0.1, 1, 5, 10, 50 };
                case UnitType.Kilohertz:
                    return new List<double> {0.1, 1, 5, 10, 50};
                case UnitType.Megahertz:
                    return new List<double> {0.1, 1, 5, 10, 50};
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported unit type '{0}'.", unitType));
            }
        }

        public static IReadOnlyCollection<double> GetDefaultIncrementList(UnitType unitType, double minimumIncrement)
        {
            // Steps not strictly greater than the minimum are dropped and the minimum is put
            // first; for Decibel {0.1, 1, 10} with minimum 0.5 the result is {0.5, 1, 10}, with
            // minimum 0.1 it is {0.1, 1, 10} without a duplicate, and with minimum 20 only {20}.
            var incrementList = GetDefaultIncrementList(unitType).Where(increment => increment > minimumIncrement).ToList();
            incrementList.Insert(0, minimumIncrement);

            return incrementList;
        }

        /// <summary>
        /// Gets the default value of unit increment for the given unit type.
        /// </summary>
        /// <param name="unitType">Type of unit</param>
        /// <returns>The default value of unit increment</returns>
        public static double GetDefaultIncrement(UnitType unitType)
        {
            // Each default returned here is one of the entries of the same unit's
            // GetDefaultIncrementList.
            switch (unitType)
            {
                case UnitType.Decibel:
                case UnitType.Percentage:
                case UnitType.AttenuationDecibelPerMeter:
                case UnitType.AttenuationDecibelPerInch:
                    return 0.1;
                case UnitType.Milliseconds:
                case UnitType.Microseconds:
                case UnitType.Nanoseconds:
                    return 1;
                case UnitType.MetersPerSecond:
                    return 0.05;
                case UnitType.Units:
                case UnitType.Millimeters:
                case UnitType.Meter:
                case UnitType.Inch:
                case UnitType.Degree:
                    // Length, angle and plain units default to 5 although their list starts at
                    // 0.01.
                    return 5;
                case UnitType.MillimetersPerSecond:
                    // Millimeters per second share the length list but default to its smallest
                    // step, 0.01.
                    return 0.01;
                case UnitType.Hertz:
                    return 0.1;
                case UnitType.Kilohertz:
                    return 0.1;
                case UnitType.Megahertz:
                    return 0.1;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported unit type '{0}'.", unitType));
            }
        }

        /// <summary>
        /// Gets the default decimal digit count for the given unit type.
        /// </summary>
        /// <param name="unitType">Type of unit.</param>
        /// <returns>The default digit count.</returns>
        public static int GetDefaultDecimalDigitCount(UnitType unitType)
        {
            // Digit counts match the decimals of the smallest step in each unit's increment list,
            // such as 2 for a 0.01 step.
            switch (unitType)
            {
                case UnitType.Decibel:
                case UnitType.Percentage:
                case UnitType.AttenuationDecibelPerMeter:
                case UnitType.AttenuationDecibelPerInch:
                    return 1;
                case UnitType.Milliseconds:
                case UnitType.Microseconds:
                case UnitType.Nanoseconds:
                    return 2;
                case UnitType.MetersPerSecond:
                    return 3;
                case UnitType.Units:
                case UnitType.Millimeters:
                case UnitType.Meter:
                case UnitType.Inch:
                case UnitType.MillimetersPerSecond:
                case UnitType.Degree:
                    return 2;
                // Micrometers and DecibelPerMicrosecond are supported only here.
                case UnitType.Micrometers:
                    return 1;
                case UnitType.DecibelPerMicrosecond:
                    return 4;
                case UnitType.Hertz:
                    return 1;
                case UnitType.Kilohertz:
                    return 1;
                case UnitType.Megahertz:
                    return 1;
                default:
                    throw new NotSupportedException(string.Format("Invalid or unsupported unit type '{0}'.", unitType));
            }
        }
    }
}
