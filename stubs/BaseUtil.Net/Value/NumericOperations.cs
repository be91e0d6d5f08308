// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace BaseUtil.Net.Value
{
    /// <summary>
    /// The arithmetic the bounded values and numeric properties need on any numeric type, done through double.
    /// </summary>
    internal static class NumericOperations<T>
    {
        private static readonly bool _isNumeric = IsNumericType(typeof(T));

        /// <summary>
        /// Whether <typeparamref name="T"/> is a number type.
        /// </summary>
        public static bool IsNumeric => _isNumeric;

        /// <summary>
        /// The smallest value of <typeparamref name="T"/>.
        /// </summary>
        public static T MinValue => ReadLimit("MinValue");

        /// <summary>
        /// The largest value of <typeparamref name="T"/>.
        /// </summary>
        public static T MaxValue => ReadLimit("MaxValue");

        /// <summary>
        /// Compares two values.
        /// </summary>
        public static int Compare(T left, T right)
        {
            return Comparer<T>.Default.Compare(left, right);
        }

        /// <summary>
        /// The value as a double.
        /// </summary>
        public static double ToDouble(T value)
        {
            return _isNumeric ? Convert.ToDouble(value) : 0d;
        }

        /// <summary>
        /// The double as a <typeparamref name="T"/>, rounded and kept within the range of the type.
        /// </summary>
        public static T FromDouble(double value)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(double))
            {
                return (T)(object)value;
            }

            if (type == typeof(float))
            {
                return (T)(object)(float)value;
            }

            if (type == typeof(decimal))
            {
                return (T)(object)(decimal)value;
            }

            if (double.IsNaN(value))
            {
                return default(T);
            }

            var rounded = System.Math.Round(value);
            var min = Convert.ToDouble(ReadLimit("MinValue"));
            var max = Convert.ToDouble(ReadLimit("MaxValue"));
            rounded = System.Math.Max(min, System.Math.Min(max, rounded));
            return (T)Convert.ChangeType(rounded, type);
        }

        /// <summary>
        /// Keeps <paramref name="value"/> within [<paramref name="minimum"/>, <paramref name="maximum"/>].
        /// </summary>
        public static T Clamp(T value, T minimum, T maximum)
        {
            if (Compare(minimum, maximum) > 0)
            {
                var swap = minimum;
                minimum = maximum;
                maximum = swap;
            }

            if (Compare(value, minimum) < 0)
            {
                return minimum;
            }

            return Compare(value, maximum) > 0 ? maximum : value;
        }

        /// <summary>
        /// Puts <paramref name="value"/> on the nearest multiple of <paramref name="step"/> (no change for a step of 0).
        /// </summary>
        public static T RoundToStep(T value, T step)
        {
            if (!_isNumeric)
            {
                return value;
            }

            var stepValue = System.Math.Abs(ToDouble(step));
            var raw = ToDouble(value);
            if (stepValue <= 0d || double.IsNaN(stepValue) || double.IsInfinity(stepValue) || double.IsNaN(raw) || double.IsInfinity(raw))
            {
                return value;
            }

            var steps = System.Math.Round(raw / stepValue, MidpointRounding.AwayFromZero);
            var rounded = steps * stepValue;
            var digits = DecimalsOf(stepValue);
            if (digits <= 15)
            {
                rounded = System.Math.Round(rounded, digits);
            }

            return FromDouble(rounded);
        }

        private static int DecimalsOf(double step)
        {
            var digits = 0;
            while (digits < 16 && System.Math.Abs(step - System.Math.Round(step, digits)) > step * 1e-9)
            {
                digits++;
            }

            return digits;
        }

        private static T ReadLimit(string name)
        {
            var type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            var field = type.GetField(name, BindingFlags.Public | BindingFlags.Static);
            if (field == null)
            {
                return default(T);
            }

            return (T)field.GetValue(null);
        }

        private static bool IsNumericType(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Byte:
                case TypeCode.SByte:
                case TypeCode.Int16:
                case TypeCode.UInt16:
                case TypeCode.Int32:
                case TypeCode.UInt32:
                case TypeCode.Int64:
                case TypeCode.UInt64:
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    return true;
                default:
                    return false;
            }
        }
    }
}
