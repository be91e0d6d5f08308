namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The descriptor of a custom scan of a layout: readings, indication table, spacer...
    /// </summary>
    public class LayoutCustomScanDescriptor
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
        /// Gets or sets whether the scan shows the readings.
        /// </summary>
        public bool ShowReadings { get; set; }
    }
}
