using Minoza.Model.Setup.Layout.Scan.Configuration;

namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The descriptor of an A-scan of a layout.
    /// </summary>
    public class LayoutAScanDescriptor
    {
        /// <summary>
        /// Gets or sets the identifier of the scan.
        /// </summary>
        public int ScanID { get; set; }

        /// <summary>
        /// Gets or sets the name of the scan.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets whether the envelope may be shown.
        /// </summary>
        public bool AllowEnvelope { get; set; }

        /// <summary>
        /// Gets or sets whether the reference amplitude indicators are shown.
        /// </summary>
        public bool ShowReferenceAmplitudeIndicators { get; set; }

        /// <summary>
        /// Gets or sets whether the position indicators are shown.
        /// </summary>
        public bool ShowPositionIndicators { get; set; }

        /// <summary>
        /// Gets or sets whether the time corrected gain curve is shown.
        /// </summary>
        public bool ShowTimeCorrectedGainCurve { get; set; }

        /// <summary>
        /// Gets or sets whether the context selected is shown.
        /// </summary>
        public bool ShowCurrentContext { get; set; }

        /// <summary>
        /// Gets or sets whether the palette is shown.
        /// </summary>
        public bool ShowPalette { get; set; }

        /// <summary>
        /// Gets or sets whether the A-scan is projected on the specimen.
        /// </summary>
        public bool Projected { get; set; }

        /// <summary>
        /// Gets or sets the range of the amplitude axis, in percent.
        /// </summary>
        public double AmplitudeAxisRange { get; set; } = 100;

        /// <summary>
        /// Gets or sets whether the gain reference overlay is shown.
        /// </summary>
        public bool ShowGainReferenceOverlay { get; set; }

        /// <summary>
        /// Gets or sets the graphic configuration of the scan.
        /// </summary>
        public LayoutScanGraphicConfiguration GraphicConfig { get; set; } = new LayoutScanGraphicConfiguration();

        /// <summary>
        /// Gets or sets the data the scan shows; null for the default.
        /// </summary>
        public LayoutScanDataDescriptor DataDescriptor { get; set; }
    }
}
