// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Setup.DataArea
{
    /// <summary>
    /// The data area part of the engine's setup: the limits and resolutions of the scan and index axes, in metres.
    /// </summary>
    public class DataAreaSetup
    {
        /// <summary>
        /// Gets or sets the start of the scan axis.
        /// </summary>
        public double ScanStart { get; set; }

        /// <summary>
        /// Gets or sets the end of the scan axis.
        /// </summary>
        public double ScanEnd { get; set; }

        /// <summary>
        /// Gets or sets the resolution (the step between two positions) of the scan axis.
        /// </summary>
        public double ScanResolution { get; set; }

        /// <summary>
        /// Gets or sets the start of the index axis.
        /// </summary>
        public double IndexStart { get; set; }

        /// <summary>
        /// Gets or sets the end of the index axis.
        /// </summary>
        public double IndexEnd { get; set; }

        /// <summary>
        /// Gets or sets the resolution (the step between two positions) of the index axis.
        /// </summary>
        public double IndexResolution { get; set; }
    }
}
