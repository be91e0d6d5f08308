using System;
using BaseUtil.Net.Value;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// An axis of evenly spaced values, as observable values.
    /// </summary>
    public interface IDiscreteValueAxis : IDisposable
    {
        /// <summary>
        /// Raised when any value of the axis changes.
        /// </summary>
        event Action<object> Changed;

        /// <summary>
        /// Gets the first value of the axis.
        /// </summary>
        IBoundedValue<double> Start { get; }

        /// <summary>
        /// Gets the length of the axis.
        /// </summary>
        IBoundedValue<double> Range { get; }

        /// <summary>
        /// Gets the last value of the axis.
        /// </summary>
        IBoundedValue<double> End { get; }

        /// <summary>
        /// Gets the step between two values of the axis.
        /// </summary>
        IBoundedValue<double> Resolution { get; }

        /// <summary>
        /// Gets the number of values of the axis.
        /// </summary>
        IBoundedValue<int> Count { get; }

        /// <summary>
        /// Gets what the axis measures.
        /// </summary>
        AxisType Type { get; }

        /// <summary>
        /// Gets whether the axis has no value.
        /// </summary>
        bool IsEmpty { get; }

        /// <summary>
        /// Tells whether a value lies between the start and the end of the axis.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True when the value is on the axis.</returns>
        bool IsValueInAxis(double value);

        /// <summary>
        /// Tells whether a value falls on a step of the axis.
        /// </summary>
        /// <param name="value">The value to check.</param>
        /// <returns>True when the value matches the resolution.</returns>
        bool IsValueMatchResolution(double value);

        /// <summary>
        /// Converts a value into the index of its step.
        /// </summary>
        /// <param name="value">The value to convert.</param>
        /// <returns>The index of the value.</returns>
        int ToInt(double value);

        /// <summary>
        /// Converts the index of a step into its value.
        /// </summary>
        /// <param name="value">The index to convert.</param>
        /// <returns>The value at that index.</returns>
        double ToDouble(int value);
    }
}
