// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BaseUtil.Net.Extensions
{
    /// <summary>
    /// General extension methods.
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Throws <see cref="ArgumentNullException"/> (naming <paramref name="name"/>) when <paramref name="value"/>
        /// is null.
        /// </summary>
        public static void ThrowIfNull<T>(this T value, string name = null)
        {
            if (value == null)
            {
                throw new ArgumentNullException(name ?? typeof(T).Name);
            }
        }

        /// <summary>
        /// Adds the items to the collection.
        /// </summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            collection.ThrowIfNull(nameof(collection));
            items.ThrowIfNull(nameof(items));
            foreach (var item in items)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Whether the sequence is null or has no item.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> items)
        {
            return items == null || !items.Any();
        }
    }
}
