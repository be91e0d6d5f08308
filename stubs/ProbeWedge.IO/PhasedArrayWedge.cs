// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
using JunkyParser.Xml;

namespace ProbeWedge.IO
{
    /// <summary>
    /// A phased array wedge file: the integrated wedge's fields, and its identifier and outer dimensions.
    /// </summary>
    public class PhasedArrayWedge : PhasedArrayIntegratedWedge
    {
        /// <summary>The extension of phased array wedge files.</summary>
        public const string Extension = ".pawedge";

        /// <summary>The serial number, or user identifier, of the wedge.</summary>
        public string SerialNumber { get; set; }

        /// <summary>The height of the wedge, in millimetres.</summary>
        public double Height { get; set; }

        /// <summary>The length of the wedge, in millimetres.</summary>
        public double Length { get; set; }

        /// <summary>The depth of the pocket that holds the transducer, in millimetres.</summary>
        public double PocketDepth { get; set; }

        /// <summary>Reads a phased array wedge file.</summary>
        public static PhasedArrayWedge Deserialize(string filePath)
        {
            return Parser.Load<PhasedArrayWedge>(filePath);
        }
    }
}
