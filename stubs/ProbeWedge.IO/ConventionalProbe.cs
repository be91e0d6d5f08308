// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
using JunkyParser.Xml;

namespace ProbeWedge.IO
{
    /// <summary>
    /// A conventional probe file: the transducer and, when it has one, its integrated wedge. Lengths are in
    /// millimetres, the frequency in hertz.
    /// </summary>
    public class ConventionalProbe
    {
        /// <summary>The extension of conventional probe files.</summary>
        public const string Extension = ".utprobe";

        /// <summary>The serie (family) of the probe.</summary>
        public string Serie { get; set; }

        /// <summary>The model of the probe.</summary>
        public string Model { get; set; }

        /// <summary>The serial number, or user identifier, of the probe.</summary>
        public string SerialNumber { get; set; }

        /// <summary>The kind of probe.</summary>
        public ConventionalProbeType ProbeType { get; set; }

        /// <summary>The frequency, in hertz.</summary>
        public double Frequency { get; set; }

        /// <summary>The shape of the element.</summary>
        public ElementGeometry ElementGeometry { get; set; }

        /// <summary>The diameter of a round element, in millimetres (0 for a rectangular one).</summary>
        public double ElementDiameter { get; set; }

        /// <summary>The first side length of a rectangular element, in millimetres (0 for a round one).</summary>
        public double ElementSide1Length { get; set; }

        /// <summary>The second side length of a rectangular element, in millimetres (0 for a round one).</summary>
        public double ElementSide2Length { get; set; }

        /// <summary>The integrated wedge, or null when the probe has none.</summary>
        public ConventionalIntegratedWedge IntegratedWedge { get; set; }

        /// <summary>Reads a conventional probe file.</summary>
        public static ConventionalProbe Deserialize(string filePath)
        {
            return Parser.Load<ConventionalProbe>(filePath);
        }
    }
}
