// Stand-in for the legacy RDTIFF file library (device side), which can't be had: a plain reader of a legacy file
// format of its own (see LegacyFileReader).
using System.Collections.Generic;

namespace Rdtiff
{
    /// <summary>
    /// The setup header of a legacy setup or data file: the setup values the legacy file adapter converts. Lengths are
    /// in millimetres, times in microseconds.
    /// </summary>
    public class tagSetup
    {
        /// <summary>The technology of the group.</summary>
        public _ETechnology Technology;

        /// <summary>The inspection technique (pulse echo or transmit-receive).</summary>
        public tagEInspectionTechnic InspectionTechnic;

        /// <summary>The sizing type.</summary>
        public tagESizingType SizingType;

        /// <summary>The type of the DAC curves.</summary>
        public tagEDACCurveType DacCurveType;

        /// <summary>How the DAC/TCG curves of the group comply with each other.</summary>
        public tagEDACTCGCompliance DacCompliance;

        /// <summary>The encoder type.</summary>
        public tagEEncoderType EncoderType;

        /// <summary>The start of the scan axis.</summary>
        public double ScanStart;

        /// <summary>The end of the scan axis.</summary>
        public double ScanEnd;

        /// <summary>The step of the scan axis.</summary>
        public double ScanResolution;

        /// <summary>The start of the index axis.</summary>
        public double IndexStart;

        /// <summary>The end of the index axis (equal to its start when the scan has a single line).</summary>
        public double IndexEnd;

        /// <summary>The step of the index axis.</summary>
        public double IndexResolution;

        /// <summary>The amplitude mode of the A-scans.</summary>
        public tagEAScanAmplitudeMode AmplitudeMode;

        /// <summary>The layout of the display.</summary>
        public tageLayoutID Layout;

        /// <summary>The colour of the A-scan grid (0x00BBGGRR).</summary>
        public uint GridColor;

        /// <summary>The start of the A-scans.</summary>
        public double AscanStart;

        /// <summary>The range of the A-scans.</summary>
        public double AscanRange;

        /// <summary>The count of samples of an A-scan.</summary>
        public int AscanPoints;

        /// <summary>The gates.</summary>
        public List<tagGate> Gates = new List<tagGate>();

        /// <summary>The preview image of the file; empty when it has none.</summary>
        public byte[] Preview = new byte[0];
    }
}
