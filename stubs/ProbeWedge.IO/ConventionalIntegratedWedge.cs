// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// A wedge built into a conventional probe, as the probe file stores it. Lengths are in millimetres, angles in
    /// degrees, the delay in seconds, the velocity in metres per second.
    /// </summary>
    public class ConventionalIntegratedWedge
    {
        /// <summary>The model of the wedge.</summary>
        public string Model { get; set; }

        /// <summary>The refracted angle of the wedge, in degrees.</summary>
        public double Angle { get; set; }

        /// <summary>The delay of the sound in the wedge, in seconds.</summary>
        public double Delay { get; set; }

        /// <summary>The sound velocity in the wedge, in metres per second.</summary>
        public double Velocity { get; set; }

        /// <summary>The primary offset, in millimetres.</summary>
        public double PrimaryOffset { get; set; }

        /// <summary>The secondary offset, in millimetres.</summary>
        public double SecondaryOffset { get; set; }

        /// <summary>The tertiary offset (height), in millimetres.</summary>
        public double TertiaryOffset { get; set; }

        /// <summary>The wave type the wedge makes in the part.</summary>
        public WaveType WaveType { get; set; }
    }
}
