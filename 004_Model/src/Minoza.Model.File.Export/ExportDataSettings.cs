using System;

namespace Minoza.Model.File.Export
{
    /// <summary>
    /// What an export of data needs: the file, the data file it comes from, the axes and the contexts exported.
    /// </summary>
    public abstract class ExportDataSettings
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExportDataSettings"/> class.
        /// </summary>
        protected ExportDataSettings(string filePath, string dataFileName, DateTime dataFileDate, int amplitudeMultipier)
        {
            FilePath = filePath;
            DataFileName = dataFileName;
            DataFileDate = dataFileDate;
            AmplitudeMultipier = amplitudeMultipier;
        }

        /// <summary>
        /// Gets the path of the file exported to.
        /// </summary>
        public string FilePath { get; }

        /// <summary>
        /// Gets the name of the data file exported.
        /// </summary>
        public string DataFileName { get; }

        /// <summary>
        /// Gets the date of the data file exported.
        /// </summary>
        public DateTime DataFileDate { get; }

        /// <summary>
        /// Gets the multiplier of the amplitudes (the percentage mode over 100).
        /// </summary>
        public int AmplitudeMultipier { get; }

        /// <summary>
        /// Gets or sets the scan axis.
        /// </summary>
        public AxisSettings ScanAxis { get; set; }

        /// <summary>
        /// Gets or sets the index axis.
        /// </summary>
        public AxisSettings IndexAxis { get; set; }

        /// <summary>
        /// Gets the first data layer context exported.
        /// </summary>
        public int FirstContextId { get; private set; }

        /// <summary>
        /// Gets the last data layer context exported.
        /// </summary>
        public int LastContextId { get; private set; }

        /// <summary>
        /// Sets the first and last data layer contexts exported.
        /// </summary>
        public void InitializeDataLayerContextIdPair(uint firstContextId, uint lastContextId)
        {
            if (lastContextId < firstContextId)
            {
                throw new ArgumentException("The last context comes before the first.", nameof(lastContextId));
            }

            FirstContextId = (int)firstContextId;
            LastContextId = (int)lastContextId;
        }
    }
}
