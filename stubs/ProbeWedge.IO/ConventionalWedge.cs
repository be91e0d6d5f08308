// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
using JunkyParser.Xml;

namespace ProbeWedge.IO
{
    /// <summary>
    /// A conventional wedge file: the integrated wedge's fields, and the wedge's identifier, angle and dimensions.
    /// </summary>
    public class ConventionalWedge : ConventionalIntegratedWedge
    {
        /// <summary>The extension of conventional wedge files.</summary>
        public const string Extension = ".utwedge";

        /// <summary>The serie (family) of the wedge.</summary>
        public string Serie { get; set; }

        /// <summary>The serial number, or user identifier, of the wedge.</summary>
        public string SerialNumber { get; set; }

        /// <summary>The angle of the wedge itself, in degrees.</summary>
        public double WedgeAngle { get; set; }

        /// <summary>The width of the wedge, in millimetres.</summary>
        public double Width { get; set; }

        /// <summary>The height of the wedge, in millimetres.</summary>
        public double Height { get; set; }

        /// <summary>The length of the wedge, in millimetres.</summary>
        public double Length { get; set; }

        /// <summary>The inset of the element, in millimetres.</summary>
        public double Inset { get; set; }

        /// <summary>Reads a conventional wedge file.</summary>
        public static ConventionalWedge Deserialize(string filePath)
        {
            return Parser.Load<ConventionalWedge>(filePath);
        }
    }
}
