// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
using JunkyParser.Xml;

namespace ProbeWedge.IO
{
    /// <summary>
    /// A dual matrix probe file: its pulsing and receiving transducers and, when it has one, its integrated dual wedge.
    /// </summary>
    public class PhasedArrayDualMatrixProbe
    {
        /// <summary>The extension of dual matrix probe files.</summary>
        public const string Extension = ".padmprobe";

        /// <summary>The pulsing transducer.</summary>
        public PhasedArrayDualMatrixTransducer PulsingTransducer { get; set; }

        /// <summary>The receiving transducer.</summary>
        public PhasedArrayDualMatrixTransducer ReceivingTransducer { get; set; }

        /// <summary>The separation of the two transducers, in millimetres.</summary>
        public double Separation { get; set; }

        /// <summary>The integrated dual wedge, or null when the probe has none.</summary>
        public PhasedArrayIntegratedDualWedge IntegratedWedge { get; set; }

        /// <summary>Reads a dual matrix probe file.</summary>
        public static PhasedArrayDualMatrixProbe Deserialize(string filePath)
        {
            return Parser.Load<PhasedArrayDualMatrixProbe>(filePath);
        }
    }
}
