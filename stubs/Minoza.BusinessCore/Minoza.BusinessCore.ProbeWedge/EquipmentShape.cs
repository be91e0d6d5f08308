// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;
using FoundationCLI.Geometry3D;

namespace Minoza.BusinessCore.ProbeWedge
{
    /// <summary>
    /// The solid of a probe, transducer, element or wedge with its placement, in metres.
    /// </summary>
    public sealed class EquipmentShape
    {
        /// <summary>
        /// Creates a shape from a solid and its placement.
        /// </summary>
        public EquipmentShape(ISolid solid, TransformationMatrix transform)
        {
            Solid = new ObservableValue<ISolid>(solid);
            Transform = new ObservableValue<TransformationMatrix>(transform ?? new TransformationMatrix());
        }

        /// <summary>
        /// The solid.
        /// </summary>
        public IObservableValue<ISolid> Solid { get; }

        /// <summary>
        /// The placement of the solid.
        /// </summary>
        public IObservableValue<TransformationMatrix> Transform { get; }

        /// <summary>
        /// A box from (x, y, z) of the given length (along x), width (along y) and height (along z), without placement.
        /// </summary>
        internal static EquipmentShape CreateBox(double x, double y, double z, double length, double width, double height)
        {
            var corners = new[]
            {
                new Point(x, y, z), new Point(x + length, y, z), new Point(x + length, y + width, z), new Point(x, y + width, z),
                new Point(x, y, z + height), new Point(x + length, y, z + height), new Point(x + length, y + width, z + height), new Point(x, y + width, z + height)
            };
            int[][] faces =
            {
                new[] { 0, 1, 2, 3 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 3, 2, 6, 7 }, new[] { 0, 3, 7, 4 }, new[] { 1, 2, 6, 5 }
            };
            var contours = new IContour[faces.Length];
            for (int i = 0; i < faces.Length; i++)
            {
                contours[i] = EquipmentContour.CreatePolygon(corners[faces[i][0]], corners[faces[i][1]], corners[faces[i][2]], corners[faces[i][3]]);
            }

            return new EquipmentShape(new Solid(contours), new TransformationMatrix());
        }
    }
}
