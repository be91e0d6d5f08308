// Stand-in for ProbeWedge.IO, the maker's probe and wedge file model, which can't be had: probe and wedge XML files read and written through System.Xml.Serialization.
namespace ProbeWedge.IO
{
    /// <summary>
    /// A transducer (pulsing or receiving) of a dual matrix probe file. The frequency is in kilohertz.
    /// </summary>
    public class PhasedArrayDualMatrixTransducer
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

        /// <summary>The layout of the elements along the primary axis.</summary>
        public DualMatrixAxisLayout PrimaryAxisLayout { get; set; }

        /// <summary>The layout of the elements along the secondary axis.</summary>
        public DualMatrixAxisLayout SecondaryAxisLayout { get; set; }

        /// <summary>The elements.</summary>
        public Element[] Elements { get; set; }
    }
}
