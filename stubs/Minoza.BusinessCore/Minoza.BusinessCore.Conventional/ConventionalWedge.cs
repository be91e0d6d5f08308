// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using Minoza.BusinessCore.ProbeWedge;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// A conventional wedge (distances in metres, angles in degrees, delay in seconds, velocity in metres per second).
    /// </summary>
    public class ConventionalWedge : IConventionalWedge
    {
        /// <summary>
        /// Creates an empty wedge.
        /// </summary>
        public ConventionalWedge()
        {
            Offset = new ConventionalWedgeOffset();
        }

        /// <summary>
        /// Creates a copy of a wedge.
        /// </summary>
        public ConventionalWedge(IConventionalWedge other)
        {
            Serie = other.Serie;
            Model = other.Model;
            UserDefinedIdentifier = other.UserDefinedIdentifier;
            Angle = other.Angle;
            WedgeAngle = other.WedgeAngle;
            Delay = other.Delay;
            Velocity = other.Velocity;
            WaveType = other.WaveType;
            Height = other.Height;
            Length = other.Length;
            Width = other.Width;
            Inset = other.Inset;
            Offset = new ConventionalWedgeOffset(other.Offset ?? new ConventionalWedgeOffset());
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
        /// Refracted angle in the part.
        /// </summary>
        public double Angle { get; set; }

        /// <summary>
        /// Angle of the wedge itself.
        /// </summary>
        public double WedgeAngle { get; set; }

        /// <summary>
        /// Time of flight through the wedge.
        /// </summary>
        public double Delay { get; set; }

        /// <summary>
        /// Sound velocity in the wedge.
        /// </summary>
        public double Velocity { get; set; }

        /// <summary>
        /// Wave type in the part.
        /// </summary>
        public WaveType WaveType { get; set; }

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
        /// Depth of the element in the wedge.
        /// </summary>
        public double Inset { get; set; }

        /// <summary>
        /// Offset of the exit point.
        /// </summary>
        public ConventionalWedgeOffset Offset { get; set; }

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
        /// Whether this is the "Unknown" wedge a connector starts with.
        /// </summary>
        public bool IsUnknown()
        {
            return Model == "Unknown";
        }

        /// <summary>
        /// Two wedges are equal when all their values are.
        /// </summary>
        public override bool Equals(object obj)
        {
            return obj is ConventionalWedge other && Serie == other.Serie && Model == other.Model && UserDefinedIdentifier == other.UserDefinedIdentifier
                && Angle == other.Angle && WedgeAngle == other.WedgeAngle && Delay == other.Delay && Velocity == other.Velocity && WaveType == other.WaveType
                && Height == other.Height && Length == other.Length && Width == other.Width && Inset == other.Inset && Equals(Offset, other.Offset);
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
