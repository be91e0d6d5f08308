// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Pipeline
{
    /// <summary>
    /// A zone of the inspected surface (scan and index limits) in which zone readings are computed.
    /// </summary>
    public class ScanIndexZoneParameters
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScanIndexZoneParameters"/> class.
        /// </summary>
        /// <param name="scanStart">The start of the zone on the scan axis.</param>
        /// <param name="scanEnd">The end of the zone on the scan axis.</param>
        /// <param name="indexStart">The start of the zone on the index axis.</param>
        /// <param name="indexEnd">The end of the zone on the index axis.</param>
        public ScanIndexZoneParameters(double scanStart, double scanEnd, double indexStart, double indexEnd)
        {
            ScanStart = scanStart;
            ScanEnd = scanEnd;
            IndexStart = indexStart;
            IndexEnd = indexEnd;
        }

        /// <summary>Gets the start of the zone on the scan axis.</summary>
        public double ScanStart { get; }

        /// <summary>Gets the end of the zone on the scan axis.</summary>
        public double ScanEnd { get; }

        /// <summary>Gets the start of the zone on the index axis.</summary>
        public double IndexStart { get; }

        /// <summary>Gets the end of the zone on the index axis.</summary>
        public double IndexEnd { get; }
    }
}
