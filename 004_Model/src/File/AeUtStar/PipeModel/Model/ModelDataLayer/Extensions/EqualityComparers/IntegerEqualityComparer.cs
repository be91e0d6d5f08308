/*
 * Generic comparer whose equality and hashing both come from the values' own Equals and
 * GetHashCode.
 */
using System.Collections.Generic;

namespace Minoza.Model.Tool
{
    internal class IntegerEqualityComparer<T> : IEqualityComparer<T>
    {
        public bool Equals(T x, T y)
        {
            return x.Equals(y);
        }

        public int GetHashCode(T obj)
        {
            return obj.GetHashCode();
        }
    }
}
