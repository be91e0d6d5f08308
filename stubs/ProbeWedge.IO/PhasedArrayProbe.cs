// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
using JunkyParser.Xml;

namespace ProbeWedge.IO
{
    /// <summary>
    /// A linear phased array probe file: its transducer and, when it has one, its integrated wedge.
    /// </summary>
    public class PhasedArrayProbe
    {
        /// <summary>The extension of phased array probe files.</summary>
        public const string Extension = ".paprobe";

        /// <summary>The kind of probe.</summary>
        public PhasedArrayProbeType Type { get; set; }

        /// <summary>The transducer.</summary>
        public PhasedArrayLinearTransducer Transducer { get; set; }

        /// <summary>The integrated wedge, or null when the probe has none.</summary>
        public PhasedArrayIntegratedWedge IntegratedWedge { get; set; }

        /// <summary>Reads a phased array probe file.</summary>
        public static PhasedArrayProbe Deserialize(string filePath)
        {
            return Parser.Load<PhasedArrayProbe>(filePath);
        }
    }
}
