// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// A phased array wedge (distances in metres, angle in degrees, velocity in metres per second).
    /// </summary>
    public class PhasedArrayWedge : IPhasedArrayWedge
    {
        /// <summary>
        /// Creates an empty wedge.
        /// </summary>
        public PhasedArrayWedge()
        {
            Offset = new PhasedArrayWedgeOffset();
        }

        /// <summary>
        /// Creates a copy of a wedge.
        /// </summary>
        public PhasedArrayWedge(IPhasedArrayWedge other)
        {
            Serie = other.Serie;
            Model = other.Model;
            UserDefinedIdentifier = other.UserDefinedIdentifier;
            Angle = other.Angle;
            Velocity = other.Velocity;
            Height = other.Height;
            Length = other.Length;
            Width = other.Width;
            PocketDepth = other.PocketDepth;
            Offset = new PhasedArrayWedgeOffset(other.Offset ?? new PhasedArrayWedgeOffset());
        }

        /// <summary>
        /// Serie of the wedge.
        /// </summary>
        public string Serie { get; set; }

        /// <summary>
        /// Model of the wedge.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Identifier the user gives to the wedge (its serial number).
        /// </summary>
        public string UserDefinedIdentifier { get; set; }

        /// <summary>
        /// Angle of the wedge.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        public double Velocity { get; set; }

        /// <summary>
        /// Height of the wedge.
        /// </summary>
        public double Height { get; set; }

        /// <summary>
        /// Length of the wedge.
        /// </summary>
        public double Length { get; set; }

        /// <summary>
        /// Width of the wedge.
        /// </summary>
        public double Width { get; set; }

        /// <summary>
        /// Depth of the transducer pocket.
        /// </summary>
        public double PocketDepth { get; set; }

        /// <summary>
        /// Offset of the first element.
        /// </summary>
        public PhasedArrayWedgeOffset Offset { get; set; }

        /// <summary>
        /// The solid of the wedge.
        /// </summary>
        public EquipmentShape Shape => EquipmentShape.CreateBox(0, 0, 0, Length, Width, Height);

        /// <summary>
        /// The wedge seen from the top.
        /// </summary>
        public EquipmentContour TopContour => EquipmentContour.CreateRectangle(Length, Width);

        /// <summary>
        /// The wedge seen from the side.
        /// </summary>
        public EquipmentContour SideContour => EquipmentContour.CreateRectangle(Length, Height);

        /// <summary>
        /// Two wedges are equal when all their values are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is PhasedArrayWedge other && Serie == other.Serie && Model == other.Model && UserDefinedIdentifier == other.UserDefinedIdentifier
                && Angle == other.Angle && Velocity == other.Velocity && Height == other.Height && Length == other.Length && Width == other.Width
                && PocketDepth == other.PocketDepth && Equals(Offset, other.Offset);
        }

        /// <summary>
        /// Hash of the wedge identity.
        /// </summary>
        public override int GetHashCode()
        {
            return (Model ?? string.Empty).GetHashCode() ^ ((Serie ?? string.Empty).GetHashCode() * 397);
        }
    }
}
