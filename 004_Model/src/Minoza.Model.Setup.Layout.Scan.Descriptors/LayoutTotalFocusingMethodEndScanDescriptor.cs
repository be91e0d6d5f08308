using Minoza.Model.Setup.Layout.Scan.Configuration;

namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The descriptor of a total focusing method end scan of a layout.
    /// </summary>
    public class LayoutTotalFocusingMethodEndScanDescriptor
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
        /// Gets or sets whether the palette is shown.
        /// </summary>
        public bool ShowPalette { get; set; }

        /// <summary>
        /// Gets or sets the palette of the scan.
        /// </summary>
        public PaletteType PaletteType { get; set; }

        /// <summary>
        /// Gets or sets whether the scan is fed by the legacy pipeline.
        /// </summary>
        public bool UseLegacyPipeline { get; set; }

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
