// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// A dual wedge built into a dual matrix probe, as the probe file stores it. Lengths are in millimetres, angles
    /// in degrees, the velocity in metres per second.
    /// </summary>
    public class PhasedArrayIntegratedDualWedge
    {
        /// <summary>The serie (family) of the wedge.</summary>
        public string Serie { get; set; }

        /// <summary>The model of the wedge.</summary>
        public string Model { get; set; }

        /// <summary>The category of the wedge.</summary>
        public DualMatrixWedgeCategory Category { get; set; }

        /// <summary>The wedge angle, in degrees.</summary>
        public double WedgeAngle { get; set; }

        /// <summary>The roof angle, in degrees.</summary>
        public double RoofAngle { get; set; }

        /// <summary>The squint angle, in degrees.</summary>
        public double SquintAngle { get; set; }

        /// <summary>The height of the wedge, in millimetres.</summary>
        public double Height { get; set; }

        /// <summary>The length of the wedge, in millimetres.</summary>
        public double Length { get; set; }

        /// <summary>The width of the wedge, in millimetres.</summary>
        public double Width { get; set; }

        /// <summary>The separation of the two transducers, in millimetres, or null when the file gives none.</summary>
        public double? Separation { get; set; }

        /// <summary>The sound velocity in the wedge, in metres per second.</summary>
        public double Velocity { get; set; }

        /// <summary>The primary offset, in millimetres.</summary>
        public double PrimaryOffset { get; set; }

        /// <summary>The secondary offset, in millimetres.</summary>
        public double SecondaryOffset { get; set; }

        /// <summary>The tertiary offset (height), in millimetres.</summary>
        public double TertiaryOffset { get; set; }
    }
}
