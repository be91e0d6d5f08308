// Stand-in for Minoza.Foundation, the maker's foundation library, which can't be had: a small working replacement.
using System;

namespace Minoza.Foundation
{
    /// <summary>
    /// Makes a name unique by appending a number to it.
    /// </summary>
    public static class UniqueNameGenerator
    {
        /// <summary>
        /// Gives <paramref name="name"/> itself when <paramref name="isUnique"/> accepts it; otherwise the name followed
        /// by the separator and the first number from 1 up that <paramref name="isUnique"/> accepts (an empty name gives
        /// the bare number).
        /// </summary>
        /// <param name="name">The name wanted.</param>
        /// <param name="separatorType">What goes between the name and the number.</param>
        /// <param name="isUnique">Tells whether a proposed name is free.</param>
        /// <param name="ownName">The name the item being named has now: it counts as free. Empty for none.</param>
        /// <returns>A name that <paramref name="isUnique"/> accepts, or <paramref name="ownName"/>.</returns>
        public static string MakeUnique(string name, SeparatorType separatorType, Func<string, bool> isUnique, string ownName)
        {
            if (isUnique == null)
            {
                throw new ArgumentNullException(nameof(isUnique));
            }

            name = name ?? string.Empty;
            if (IsFree(name, isUnique, ownName))
            {
                return name;
            }

            string prefix = name.Length == 0 ? string.Empty : name + SeparatorOf(separatorType);
            for (long number = 1; ; number++)
            {
                string candidate = prefix + number;
                if (IsFree(candidate, isUnique, ownName))
                {
                    return candidate;
                }
            }
        }

        private static bool IsFree(string candidate, Func<string, bool> isUnique, string ownName)
        {
            return (!string.IsNullOrEmpty(ownName) && candidate == ownName) || isUnique(candidate);
        }

        private static string SeparatorOf(SeparatorType separatorType)
        {
            switch (separatorType)
            {
                case SeparatorType.Space:
                    return " ";
                case SeparatorType.Dash:
                    return "-";
                case SeparatorType.AfterSeparator:
                    return string.Empty;
                default:
                    throw new ArgumentOutOfRangeException(nameof(separatorType));
            }
        }
    }
}
