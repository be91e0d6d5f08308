using System;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// What an export of B-scan data needs: the common settings and the soft gain of the group.
    /// </summary>
    public class ExportBScanDataSettings : ExportDataSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportBScanDataSettings"/> class.
        /// </summary>
        public ExportBScanDataSettings(string filePath, string dataFileName, DateTime dataFileDate, int amplitudeMultipier, double softGain)
            : base(filePath, dataFileName, dataFileDate, amplitudeMultipier)
        {
            SoftGain = softGain;
        }

        /// <summary>
        /// Gets the soft gain of the group exported.
        /// </summary>
        public double SoftGain { get; }
    }
}
