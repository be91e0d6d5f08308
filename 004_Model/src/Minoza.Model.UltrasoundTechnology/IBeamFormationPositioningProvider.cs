using System.Collections.Generic;
using Minoza.Model.Layout;
using Minoza.Model.Layout.Axes;

namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// Positions of the beams of a formation in the specimen.
    /// </summary>
    public interface IBeamFormationPositioningProvider : IContextGatePositioningProvider
    {
        /// <summary>
        /// Gets context positions.
        /// </summary>
        IReadOnlyList<TwoDimensionalSegment> GetContextPositions(int contextId);

        /// <summary>
        /// Gets the horizontal axis.
        /// </summary>
        IAxis HorizontalAxis { get; }

        /// <summary>
        /// Gets the vertical axis.
        /// </summary>
        IAxis VerticalAxis { get; }

        /// <summary>
        /// Gets the vertical axis in metric unit.
        /// </summary>
        IAxis VerticalAxisInMetricUnit { get; }
    }
}
