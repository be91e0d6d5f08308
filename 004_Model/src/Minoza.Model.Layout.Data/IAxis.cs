using BaseUtil.Net.Unit;

namespace Minoza.Model.Layout.Data
{
    /// <summary>
    /// The axis of a set of data: plain values from a start to an end, in a unit.
    /// </summary>
    public interface IAxis
    {
        /// <summary>
        /// Gets the first value of the axis.
        /// </summary>
        double Start { get; }

        /// <summary>
        /// Gets the last value of the axis.
        /// </summary>
        double End { get; }

        /// <summary>
        /// Gets the length of the axis.
        /// </summary>
        double Range { get; }

        /// <summary>
        /// Gets the unit of the values.
        /// </summary>
        UnitType Unit { get; }
    }
}
