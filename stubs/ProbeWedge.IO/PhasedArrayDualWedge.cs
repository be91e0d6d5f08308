// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
using JunkyParser.Xml;

namespace ProbeWedge.IO
{
    /// <summary>
    /// A dual wedge file: the integrated dual wedge's fields and the wedge's identifier.
    /// </summary>
    public class PhasedArrayDualWedge : PhasedArrayIntegratedDualWedge
    {
        /// <summary>The extension of dual wedge files.</summary>
        public const string Extension = ".padwedge";

        /// <summary>The serial number, or user identifier, of the wedge.</summary>
        public string SerialNumber { get; set; }

        /// <summary>Reads a dual wedge file.</summary>
        public static PhasedArrayDualWedge Deserialize(string filePath)
        {
            return Parser.Load<PhasedArrayDualWedge>(filePath);
        }
    }
}
