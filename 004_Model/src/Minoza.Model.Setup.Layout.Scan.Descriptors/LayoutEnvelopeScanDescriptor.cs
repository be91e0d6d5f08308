using Minoza.Model.Setup.Layout.Scan.Configuration;

namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The descriptor of an envelope scan of a layout.
    /// </summary>
    public class LayoutEnvelopeScanDescriptor
    {
        /// <summary>
        /// Gets or sets the identifier of the scan.
        /// </summary>
        public int ScanId { get; set; }

        /// <summary>
        /// Gets or sets the name of the scan.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets whether the reference amplitude indicators are shown.
        /// </summary>
        public bool ShowReferenceAmplitudeIndicators { get; set; }

        /// <summary>
        /// Gets or sets whether the position indicators are shown.
        /// </summary>
        public bool ShowPositionIndicators { get; set; }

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
