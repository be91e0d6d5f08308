/*
 * Compares setup objects by value and hashes them consistently, using reflection. Each type's
 * public readable non-indexed instance properties and public instance fields are read through
 * getters cached per type. AreEqual and GetHashCode walk the same getters. Enumerable values other
 * than strings are compared and hashed item by item, recursively, so nested setups and lists count
 * by content. Any other value uses its own Equals or GetHashCode, which for setup types leads back
 * here.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;

namespace Minoza.Model.Setup
{
    /// <summary>
    /// Compares setups by value: two setups are equal when they are of the same type and their public properties and
    /// fields are equal, lists item by item.
    /// </summary>
    internal static class SetupEquality
    {
        /// <summary>
        /// One getter array per type, built on first use by GetGetters and shared by all callers.
        /// </summary>
        private static readonly ConcurrentDictionary<Type, Func<object, object>[]> Getters =
            new ConcurrentDictionary<Type, Func<object, object>[]>();

        /// <summary>
        /// Returns whether <paramref name="first"/> and <paramref name="second"/> hold the same values.
        /// </summary>
        internal static bool AreEqual(object first, object second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            // Runtime types must match exactly, so a derived instance never equals its base.
            if (first == null || second == null || first.GetType() != second.GetType())
            {
                return false;
            }

            return GetGetters(first.GetType()).All(getter => ValuesEqual(getter(first), getter(second)));
        }

        /// <summary>
        /// Returns a hash code of the values of <paramref name="setup"/>, equal for setups that are equal.
        /// </summary>
        internal static int GetHashCode(object setup)
        {
            unchecked
            {
                int hash = setup.GetType().GetHashCode();
                foreach (Func<object, object> getter in GetGetters(setup.GetType()))
                {
                    // Each value is folded in as hash * 31 + value hash; overflow wraps because
                    // the block is unchecked.
                    hash = (hash * 31) + ValueHashCode(getter(setup));
                }

                return hash;
            }
        }

        private static Func<object, object>[] GetGetters(Type type)
        {
            // Properties come before fields; this order changes the hash value but not equality.
            return Getters.GetOrAdd(type, t =>
                t.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                 .Where(property => property.CanRead && property.GetIndexParameters().Length == 0)
                 .Select(property => (Func<object, object>)property.GetValue)
                 .Concat(t.GetFields(BindingFlags.Public | BindingFlags.Instance)
                          .Select(field => (Func<object, object>)field.GetValue))
                 .ToArray());
        }

        private static bool ValuesEqual(object first, object second)
        {
            if (ReferenceEquals(first, second))
            {
                return true;
            }

            if (first == null || second == null)
            {
                return false;
            }

            // Strings are left to Equals. A list may equal an array holding the same items, since
            // only the top-level types are checked.
            if (first is IEnumerable firstItems && !(first is string) && second is IEnumerable secondItems)
            {
                IEnumerator secondEnumerator = secondItems.GetEnumerator();
                foreach (object item in firstItems)
                {
                    if (!secondEnumerator.MoveNext() || !ValuesEqual(item, secondEnumerator.Current))
                    {
                        return false;
                    }
                }

                // Example: [1, 2] against [1, 2, 3] passes the loop, but the second list still has
                // an item, so the result is false.
                return !secondEnumerator.MoveNext();
            }

            return first.Equals(second);
        }

        private static int ValueHashCode(object value)
        {
            if (value == null)
            {
                return 0;
            }

            if (value is IEnumerable items && !(value is string))
            {
                unchecked
                {
                    // An empty collection hashes to 17 and null to 0, which agrees with
                    // ValuesEqual treating null and empty as different.
                    int hash = 17;
                    foreach (object item in items)
                    {
                        hash = (hash * 31) + ValueHashCode(item);
                    }

                    return hash;
                }
            }

            return value.GetHashCode();
        }
    }
}
