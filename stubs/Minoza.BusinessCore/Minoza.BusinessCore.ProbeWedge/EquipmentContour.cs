// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.ProbeWedge
{
    /// <summary>
    /// A view (top or side) of a probe, transducer or wedge as a closed contour, in metres.
    /// </summary>
    public sealed class EquipmentContour
    {
        /// <summary>
        /// Creates a view from its contour.
        /// </summary>
        public EquipmentContour(IContour contour)
        {
            Contour = new ObservableValue<IContour>(contour);
        }

        /// <summary>
        /// The contour.
        /// </summary>
        public IObservableValue<IContour> Contour { get; }

        /// <summary>
        /// A rectangle of the given size from the origin in the plane of the view.
        /// </summary>
        internal static EquipmentContour CreateRectangle(double length, double height)
        {
            return new EquipmentContour(CreatePolygon(new Point(0, 0, 0), new Point(length, 0, 0), new Point(length, height, 0), new Point(0, height, 0)));
        }

        /// <summary>
        /// A closed polygon through the given points.
        /// </summary>
        internal static IContour CreatePolygon(params Point[] points)
        {
            var segments = new List<ISegment>();
            for (int i = 0; i < points.Length; i++)
            {
                segments.Add(new LineSegment(points[i], points[(i + 1) % points.Length]));
            }

            return new Contour(segments);
        }
    }
}
