using System;
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Position
{
    /// <summary>
    /// A pair of cursors, reference and measure, and the delta between them.
    /// </summary>
    public interface IPositionPairWithDelta : IDisposable
    {
        /// <summary>
        /// Gets the reference cursor.
        /// </summary>
        INumericProperty<double> Reference { get; }

        /// <summary>
        /// Gets the measure cursor.
        /// </summary>
        INumericProperty<double> Measure { get; }

        /// <summary>
        /// Gets the delta between the measure and the reference.
        /// </summary>
        INumericProperty<double> Delta { get; }
    }
}
