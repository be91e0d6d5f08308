/*
 * Lists the distinct values of an enum type, optionally minus some exclusions; Distinct drops
 * aliases that share one numeric value.
 */
using System.Collections.Generic;
using System.Linq;

namespace Minoza.Model.Tool
{
    internal static class EnumUtils
    {
        public static ICollection<T> GetAllValues<T>()
            where T : struct
        {
            return System.Enum.GetValues(typeof(T)).Cast<T>().Distinct().ToArray();
        }

        public static ICollection<T> GetAllValuesBut<T>(params T[] exclusions)
            where T : struct
        {
            // Returned as a HashSet, so order isn't guaranteed.
            var result = new HashSet<T>(GetAllValues<T>());
            result.ExceptWith(exclusions);
            return result;
        }
    }
}
