using System;
using System.Collections.Generic;
using System.Linq;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Extension
{
    /// <summary>
    /// Helpers on enums.
    /// </summary>
    public static class EnumerationExtensions
    {
        /// <summary>The members of the enum <typeparamref name="T"/>.</summary>
        public static IEnumerable<T> GetValues<T>() where T : struct, Enum
        {
            return Enum.GetValues(typeof(T)).Cast<T>();
        }
    }
}
