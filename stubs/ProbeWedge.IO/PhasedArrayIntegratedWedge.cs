// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// A wedge built into a phased array probe, as the probe file stores it. Lengths are in millimetres, angles in
    /// degrees, the velocity in metres per second.
    /// </summary>
    public class PhasedArrayIntegratedWedge
    {
        /// <summary>The serie (family) of the wedge.</summary>
        public string Serie { get; set; }

        /// <summary>The model of the wedge.</summary>
        public string Model { get; set; }

        /// <summary>The wedge angle, in degrees.</summary>
        public double Angle { get; set; }

        /// <summary>The sound velocity in the wedge, in metres per second.</summary>
        public double Velocity { get; set; }

        /// <summary>The width of the wedge, in millimetres.</summary>
        public double Width { get; set; }

        /// <summary>The primary offset of the first element, in millimetres.</summary>
        public double PrimaryOffset { get; set; }

        /// <summary>The secondary offset of the first element, in millimetres.</summary>
        public double SecondaryOffset { get; set; }

        /// <summary>The tertiary offset (height) of the first element, in millimetres.</summary>
        public double TertiaryOffset { get; set; }

        /// <summary>Which way the wedge faces.</summary>
        public WedgeOrientationType Orientation { get; set; }
    }
}
