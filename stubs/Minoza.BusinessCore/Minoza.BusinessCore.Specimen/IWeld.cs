// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The weld of a part: its bevel, caps and heat affected zone, and the geometry they make.
    /// </summary>
    public interface IWeld
    {
        /// <summary>
        /// The bevel of the weld.
        /// </summary>
        IChoiceValue<WeldType> Type { get; }

        /// <summary>
        /// Whether both sides of the bevel are alike.
        /// </summary>
        IChoiceValue<WeldSymmetry> Symmetry { get; }

        /// <summary>
        /// The offset of the weld centre along the index axis, in millimetres.
        /// </summary>
        IBoundedValue<double> Offset { get; }

        /// <summary>
        /// The width of the heat affected zone on each side, in millimetres.
        /// </summary>
        IBoundedValue<double> HazWidth { get; }

        /// <summary>
        /// The cap on the upper surface.
        /// </summary>
        IWeldCap UpperCap { get; }

        /// <summary>
        /// The cap on the lower surface.
        /// </summary>
        IWeldCap LowerCap { get; }

        /// <summary>
        /// The fill section, from the hot pass to the surface.
        /// </summary>
        IAngularWeldSection Fill { get; }

        /// <summary>
        /// The hot pass section, above the land.
        /// </summary>
        IAngularWeldSection HotPass { get; }

        /// <summary>
        /// The land left for cross penetration.
        /// </summary>
        IWeldSection LandForCrossPenetration { get; }

        /// <summary>
        /// The root under the land.
        /// </summary>
        IAngularWeldSection Root { get; }

        /// <summary>
        /// The scan orientation of the pipe the weld is on, or null on a plate.
        /// </summary>
        ScanOrientation? PipeScanOriention { get; }

        /// <summary>
        /// The solid of the weld, in millimetres.
        /// </summary>
        IObservableValue<ISolid> Shape { get; }

        /// <summary>
        /// The cross-section contour of the weld, in millimetres.
        /// </summary>
        IObservableValue<IContour> SideContour { get; }

        /// <summary>
        /// The segments of the left side of the bevel, from the upper surface down.
        /// </summary>
        IReadOnlyList<ISegment> GetLeftSideSegments();

        /// <summary>
        /// The segments of the right side of the bevel, from the upper surface down.
        /// </summary>
        IReadOnlyList<ISegment> GetRightSideSegments();

        /// <summary>
        /// The outer limit of the heat affected zone on the left side.
        /// </summary>
        IReadOnlyList<ISegment> GetLeftSideHazSegments();

        /// <summary>
        /// The outer limit of the heat affected zone on the right side.
        /// </summary>
        IReadOnlyList<ISegment> GetRightSideHazSegments();

        /// <summary>
        /// The segments of the upper cap joining the given sides.
        /// </summary>
        IReadOnlyList<ISegment> GetUpperCapSideSegments(IReadOnlyList<ISegment> leftSideSegments, IReadOnlyList<ISegment> rightSideSegments);

        /// <summary>
        /// The segments of the lower cap joining the given sides.
        /// </summary>
        IReadOnlyList<ISegment> GetLowerCapSideSegments(IReadOnlyList<ISegment> leftSideSegments, IReadOnlyList<ISegment> rightSideSegments);
    }
}
