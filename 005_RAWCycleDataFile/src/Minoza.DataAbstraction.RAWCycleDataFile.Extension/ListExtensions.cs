using System.Collections.Generic;

namespace Minoza.DataAbstraction.RAWCycleDataFile.Extension
{
    /// <summary>
    /// Helpers on lists.
    /// </summary>
    public static class ListExtensions
    {
        /// <summary>Cuts the list to <paramref name="size"/> items, or lengthens it with <paramref name="fill"/>.</summary>
        public static void Resize<T>(this List<T> list, int size, T fill)
        {
            if (size < list.Count)
            {
                list.RemoveRange(size, list.Count - size);
                return;
            }
            while (list.Count < size)
            {
                list.Add(fill);
            }
        }
    }
}
