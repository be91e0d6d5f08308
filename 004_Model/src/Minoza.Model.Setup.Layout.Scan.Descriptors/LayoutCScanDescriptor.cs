using Minoza.Model.Setup.Layout.Scan.Configuration;

namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The descriptor of a C-scan of a layout.
    /// </summary>
    public class LayoutCScanDescriptor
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
        /// Gets or sets the index of the C-scan source of the group the scan shows.
        /// </summary>
        public int DataSourceId { get; set; }

        /// <summary>
        /// Gets or sets whether the C-scan is drawn vertically.
        /// </summary>
        public bool IsVertical { get; set; }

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
