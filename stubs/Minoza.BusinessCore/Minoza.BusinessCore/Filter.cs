// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;

namespace Minoza.BusinessCore
{
    /// <summary>
    /// The filters of the receiver.
    /// </summary>
    public static class Filter
    {
        /// <summary>
        /// A filter of the receiver.
        /// </summary>
        public sealed class FilterInfo : IEquatable<FilterInfo>
        {
            /// <summary>
            /// Creates a filter.
            /// </summary>
            public FilterInfo(string name)
            {
                Name = name;
            }

            /// <summary>Gets the name of the filter.</summary>
            public string Name { get; }

            /// <summary>Tells whether two filters are the same.</summary>
            public bool Equals(FilterInfo other)
            {
                return other != null && Name == other.Name;
            }

            /// <inheritdoc />
            public override bool Equals(object obj)
            {
                return Equals(obj as FilterInfo);
            }

            /// <inheritdoc />
            public override int GetHashCode()
            {
                return (Name ?? string.Empty).GetHashCode();
            }

            /// <inheritdoc />
            public override string ToString()
            {
                return Name;
            }
        }
    }
}
