using Minoza.Model.Setup.Layout.Scan.Configuration;

namespace Minoza.Model.Setup.Layout.Scan.Descriptors
{
    /// <summary>
    /// The descriptor of a scan plan of a layout.
    /// </summary>
    public class LayoutScanPlanDescriptor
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
        /// Gets or sets the graphic configuration of the scan.
        /// </summary>
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; set; } = new LayoutScanGraphicConfiguration();

        /// <summary>
        /// Gets or sets whether the probes and wedges are drawn.
        /// </summary>
        public bool DisplayProbesAndWedges { get; set; }

        /// <summary>
        /// Gets or sets whether the time-of-flight diffraction beams are drawn.
        /// </summary>
        public bool DisplayTimeOfFlightDiffractionVisualization { get; set; }

        /// <summary>
        /// Gets or sets whether the formations are drawn.
        /// </summary>
        public bool DisplayFormationsVisualizations { get; set; }
    }
}
