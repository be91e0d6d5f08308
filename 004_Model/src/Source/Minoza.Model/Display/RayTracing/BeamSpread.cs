/*
 * Converts a business-layer beam spread into model objects expressed in display units. BeamSpread
 * is itself the list of leg spreads, filled in source order at construction with one LegSpread per
 * business leg spread. Each LegSpread applies the unit transformation matrix to its three spread
 * segments and its contour, then reorders the contour counterclockwise.
 */
using System.Collections.Generic;
using BaseUtil.Net.Extensions;
using Minoza.BusinessCore.RayTracing;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Display.RayTracing
{
    internal class BeamSpread : List<ILegSpread>, IBeamSpread
    {
        /// <summary>
        /// Returns the list itself, so Spreads and the list contents are the same object.
        /// </summary>
        public IReadOnlyList<ILegSpread> Spreads => this;

        public BeamSpread(BusinessCore.RayTracing.IBeamSpread businessSpread, TransformationMatrix unitTransformationMatrix)
        {
            CreateAndAddLegSpreads(businessSpread.Spreads, unitTransformationMatrix);
        }

        private void CreateAndAddLegSpreads(IEnumerable<BusinessCore.RayTracing.ILegSpread> legSpreads, TransformationMatrix unitTransformationMatrix)
        {
            foreach (var spread in legSpreads)
            {
                CreateAndAddLegSpread(spread, unitTransformationMatrix);
            }
        }

        private void CreateAndAddLegSpread(BusinessCore.RayTracing.ILegSpread legSpread, TransformationMatrix unitTransformationMatrix)
        {
            var model = new LegSpread(legSpread, unitTransformationMatrix);
            Add(model);
        }
    }

    /// <summary>
    /// Holds one leg's center, negative and positive spread segments and its contour, all
    /// transformed by the unit matrix.
    /// </summary>
    internal class LegSpread : ILegSpread
    {
        public LineSegment CenterSpread { get; }
        public IContour Contour { get; }
        public LineSegment NegativeSpread { get; }
        public LineSegment PositiveSpread { get; }

        public LegSpread(BusinessCore.RayTracing.ILegSpread legSpread, TransformationMatrix uniTransformationMatrix)
        {
            legSpread.ThrowIfNull(nameof(legSpread));
            uniTransformationMatrix.ThrowIfNull(nameof(uniTransformationMatrix));
            
            CenterSpread = Transform(legSpread.CenterSpread, uniTransformationMatrix);
            NegativeSpread = Transform(legSpread.NegativeSpread, uniTransformationMatrix);
            PositiveSpread = Transform(legSpread.PositiveSpread, uniTransformationMatrix);

            Contour = TransformContour(legSpread.Contour, uniTransformationMatrix);
        }

        /// <summary>
        /// Yields null when the segment is null or when its transformed result is not a
        /// LineSegment.
        /// </summary>
        private static LineSegment Transform(ISegment segment, TransformationMatrix unitTransformationMatrix)
        {
            return segment?.Transform(unitTransformationMatrix) as LineSegment;
        }

        /// <summary>
        /// Transforms the contour and, when the result has at least one line segment, sorts it
        /// counterclockwise starting from the first point of its first segment.
        /// </summary>
        private static IContour TransformContour(IContour contour, TransformationMatrix unitTransformationMatrix)
        {
            var contourTransformed = contour?.Transform(unitTransformationMatrix);
            var lines = contourTransformed?.LineSegments;
            // With no line segments, or a null contour, the transformed contour is returned
            // unsorted, or null.
            contourTransformed = lines != null && lines.Count > 0 ? contourTransformed?.Sort(lines[0].FirstPoint, WindingDirection.CounterClockwise) : contourTransformed;
            return contourTransformed;
        }
    }
}
