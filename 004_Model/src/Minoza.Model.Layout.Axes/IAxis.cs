using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// An axis of a scan: a range of values from a start to an end, in a unit.
    /// </summary>
    public interface IAxis
    {
        /// <summary>
        /// Gets the first value of the axis.
        /// </summary>
        INumericProperty<double> Start { get; }

        /// <summary>
        /// Gets the length of the axis.
        /// </summary>
        INumericProperty<double> Range { get; }

        /// <summary>
        /// Gets the last value of the axis.
        /// </summary>
        INumericProperty<double> End { get; }

        /// <summary>
        /// Gets what the axis measures.
        /// </summary>
        AxisType Type { get; }

        /// <summary>
        /// Tells whether a value lies between the start and the end of the axis.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True when the value is on the axis.</returns>
        bool IsValueInAxis(double value);

        /// <summary>
        /// Converts a value of the axis into its ratio along the axis (0 at the start, 1 at the end).
        /// </summary>
        /// <param name="position">The value to convert.</param>
        /// <returns>The ratio of the value.</returns>
        double ConvertValueToRatio(double position);

        /// <summary>
        /// Converts a ratio along the axis into a value of the axis.
        /// </summary>
        /// <param name="ratio">The ratio to convert.</param>
        /// <returns>The value at that ratio.</returns>
        double ConvertRatioToValue(double ratio);
    }
}
