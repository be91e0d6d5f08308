/*
 * Treats two values as equal when Comparison.AreApproximatelyEqual accepts them within the
 * tolerance fixed at construction, while hashing falls back to the value's own GetHashCode.
 */
using BaseUtil.Net.Math;
using System.Collections.Generic;


namespace Minoza.Model.Layout
{
    public class EpsilonValueComparer<T> : IEqualityComparer<T>
    {
        private readonly T _epsilon;

        public EpsilonValueComparer(T epsilon)
        {
            _epsilon = epsilon;
        }

        public bool Equals(T first, T second) => Comparison.AreApproximatelyEqual(first, second, _epsilon);

        public int GetHashCode(T obj) => obj.GetHashCode();
    }
}
