/*
 * Compares doubles using the approximate-equality test from Comparison, while the hash code is the
 * double's own hash.
 */
using BaseUtil.Net.Math;
using System.Collections.Generic;

namespace Minoza.Model.Tool
{
    internal class DoubleEqualityComparer : IEqualityComparer<double>
    {
        public bool Equals(double x, double y)
        {
            return Comparison.AreApproximatelyEqual(x, y);
        }

        public int GetHashCode(double obj)
        {
            return obj.GetHashCode();
        }
    }
}
