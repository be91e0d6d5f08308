// Stand-in for BaseUtil.Net, the maker's utility toolkit, which can't be had: a small working replacement.
using System;
using BaseUtil.Net.Unit;

namespace BaseUtil.Net.Data
{
    /// <summary>
    /// A read-only span of values in a unit, from <see cref="Start"/> to <see cref="End"/>.
    /// </summary>
    public interface IReadOnlyAxis
    {
        /// <summary>
        /// Raised, with the axis, when its limits change.
        /// </summary>
        event Action<object> Changed;

        /// <summary>
        /// Whether the axis spans nothing (start and end are equal).
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// The unit of the values.
        /// </summary>
        UnitType Unit { get; }

        /// <summary>
        /// The first value.
        /// </summary>
        double Start { get; }

        /// <summary>
        /// The last value.
        /// </summary>
        double End { get; }

        /// <summary>
        /// <see cref="End"/> minus <see cref="Start"/>.
        /// </summary>
        double Range { get; }

        /// <summary>
        /// A copy of the axis as it is now.
        /// </summary>
        IReadOnlyAxis CloneAxis();
    }
}
