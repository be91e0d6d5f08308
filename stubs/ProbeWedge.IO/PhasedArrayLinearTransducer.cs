// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// The transducer of a linear phased array probe file. Lengths are in millimetres, the frequency in kilohertz.
    /// </summary>
    public class PhasedArrayLinearTransducer
    {
        /// <summary>The serie (family) of the transducer.</summary>
        public string Serie { get; set; }

        /// <summary>The model of the transducer.</summary>
        public string Model { get; set; }

        /// <summary>The serial number, or user identifier, of the transducer.</summary>
        public string SerialNumber { get; set; }

        /// <summary>The housing of the transducer.</summary>
        public string Housing { get; set; }

        /// <summary>The frequency, in kilohertz.</summary>
        public double Frequency { get; set; }

        /// <summary>The elevation (element width), in millimetres.</summary>
        public double Elevation { get; set; }

        /// <summary>The length of the casing, in millimetres.</summary>
        public double CasingLength { get; set; }

        /// <summary>The gap between two elements, in millimetres.</summary>
        public double ElementGap { get; set; }

        /// <summary>The length of an element, in millimetres.</summary>
        public double ElementLength { get; set; }

        /// <summary>The number of elements.</summary>
        public int ElementQuantity { get; set; }

        /// <summary>The position of the reference point, in millimetres.</summary>
        public double ReferencePoint { get; set; }

        /// <summary>The elements.</summary>
        public Element[] Elements { get; set; }
    }
}
