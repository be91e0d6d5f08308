using System.Collections.Generic;
using BaseUtil.Net.Collections;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;
using Minoza.Model.Tool;

namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The solid of the weld, placed for the views, with the segments of its sides, caps and heat affected zone.
    /// </summary>
    public interface ITransformableWeldSolid : ITransformableSolid
    {
        /// <summary>
        /// Gets the segments of the left side.
        /// </summary>
        IObservableReadOnlyList<ISegment> LeftSideSegments { get; }

        /// <summary>
        /// Gets the segments of the right side.
        /// </summary>
        IObservableReadOnlyList<ISegment> RightSideSegments { get; }

        /// <summary>
        /// Gets the segments of the left heat affected zone.
        /// </summary>
        IReadOnlyList<ISegment> LeftSideHazSegments { get; }

        /// <summary>
        /// Gets the segments of the right heat affected zone.
        /// </summary>
        IReadOnlyList<ISegment> RightSideHazSegments { get; }

        /// <summary>
        /// Gets the segments of the upper cap.
        /// </summary>
        IObservableReadOnlyList<ISegment> UpperCapSideSegments { get; }

        /// <summary>
        /// Gets the segments of the lower cap.
        /// </summary>
        IObservableReadOnlyList<ISegment> LowerCapSideSegments { get; }

        /// <summary>
        /// Gets the width of the heat affected zone.
        /// </summary>
        IObservableValue<double> HazWidth { get; }

        /// <summary>
        /// Gets the thickness of the part.
        /// </summary>
        IBoundedValue<double> Thickness { get; }

        /// <summary>
        /// Gets whether the part is a pipe scanned along its axis.
        /// </summary>
        bool IsPipeAxial { get; }
    }
}
