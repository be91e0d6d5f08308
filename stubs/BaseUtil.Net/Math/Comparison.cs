// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;

namespace BaseUtil.Net.Math
{
    /// <summary>
    /// Floating-point comparisons with a tolerance. Without an explicit epsilon, two values are equal when they differ
    /// by at most <see cref="DefaultEpsilon"/> times the larger of 1 and their magnitudes.
    /// </summary>
    public static class Comparison
    {
        /// <summary>
        /// The relative tolerance used when no epsilon is given.
        /// </summary>
        public const double DefaultEpsilon = 1e-9;

        /// <summary>
        /// Whether <paramref name="first"/> and <paramref name="second"/> are equal within the tolerance.
        /// </summary>
        public static bool AreApproximatelyEqual(this double first, double second)
        {
            if (first.Equals(second))
            {
                return true;
            }

            double scale = System.Math.Max(1.0, System.Math.Max(System.Math.Abs(first), System.Math.Abs(second)));
            return System.Math.Abs(first - second) <= DefaultEpsilon * scale;
        }

        /// <summary>
        /// Whether <paramref name="first"/> and <paramref name="second"/> differ by at most <paramref name="epsilon"/>.
        /// </summary>
        public static bool AreApproximatelyEqual(this double first, double second, double epsilon)
        {
            return first.Equals(second) || System.Math.Abs(first - second) <= epsilon;
        }

        /// <summary>
        /// Whether two numeric values differ by at most <paramref name="epsilon"/>; values that are not numbers are
        /// compared with <see cref="object.Equals(object, object)"/>.
        /// </summary>
        public static bool AreApproximatelyEqual<T>(T first, T second, T epsilon)
        {
            if (first is IConvertible && second is IConvertible && epsilon is IConvertible)
            {
                try
                {
                    return AreApproximatelyEqual(Convert.ToDouble(first), Convert.ToDouble(second), Convert.ToDouble(epsilon));
                }
                catch (Exception exception) when (exception is InvalidCastException || exception is FormatException)
                {
                }
            }

            return Equals(first, second);
        }

        /// <summary>
        /// Whether the values differ beyond the tolerance.
        /// </summary>
        public static bool AreNotEqual(this double first, double second)
        {
            return !AreApproximatelyEqual(first, second);
        }

        /// <summary>
        /// Whether the values differ by more than <paramref name="epsilon"/>.
        /// </summary>
        public static bool AreNotEqual(this double first, double second, double epsilon)
        {
            return !AreApproximatelyEqual(first, second, epsilon);
        }

        /// <summary>
        /// Whether <paramref name="first"/> is smaller than <paramref name="second"/> beyond the tolerance.
        /// </summary>
        public static bool IsSmallerThan(this double first, double second)
        {
            return first < second && !AreApproximatelyEqual(first, second);
        }

        /// <summary>
        /// Whether <paramref name="first"/> is smaller than <paramref name="second"/> or equal within the tolerance.
        /// </summary>
        public static bool IsSmallerThanOrEqual(this double first, double second)
        {
            return first < second || AreApproximatelyEqual(first, second);
        }

        /// <summary>
        /// Whether <paramref name="first"/> is smaller than <paramref name="second"/> or within
        /// <paramref name="epsilon"/> of it.
        /// </summary>
        public static bool IsSmallerThanOrEqual(this double first, double second, double epsilon)
        {
            return first < second || AreApproximatelyEqual(first, second, epsilon);
        }

        /// <summary>
        /// Whether <paramref name="first"/> is greater than <paramref name="second"/> beyond the tolerance.
        /// </summary>
        public static bool IsGreaterThan(this double first, double second)
        {
            return first > second && !AreApproximatelyEqual(first, second);
        }

        /// <summary>
        /// Whether <paramref name="first"/> is greater than <paramref name="second"/> or equal within the tolerance.
        /// </summary>
        public static bool IsGreaterThanOrEqual(this double first, double second)
        {
            return first > second || AreApproximatelyEqual(first, second);
        }

        /// <summary>
        /// Whether <paramref name="first"/> is greater than <paramref name="second"/> or within
        /// <paramref name="epsilon"/> of it.
        /// </summary>
        public static bool IsGreaterThanOrEqual(this double first, double second, double epsilon)
        {
            return first > second || AreApproximatelyEqual(first, second, epsilon);
        }
    }
}
