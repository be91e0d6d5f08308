using System;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// An axis of evenly spaced values, as properties the view binds to.
    /// </summary>
    public interface IDiscretePropertyAxis : IDisposable
    {
        /// <summary>
        /// Raised when any value of the axis changes.
        /// </summary>
        event Action<object> Changed;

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
        /// Gets the step between two values of the axis.
        /// </summary>
        INumericProperty<double> Resolution { get; }

        /// <summary>
        /// Gets the number of values of the axis.
        /// </summary>
        INumericProperty<int> Count { get; }

        /// <summary>
        /// Gets what the axis measures.
        /// </summary>
        AxisType Type { get; }

        /// <summary>
        /// Gets whether the axis has no value.
        /// </summary>
        bool IsEmpty { get; }
    }
}
