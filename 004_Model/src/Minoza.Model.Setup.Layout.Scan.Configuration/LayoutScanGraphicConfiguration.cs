using System.Collections.Generic;

namespace Minoza.Model.Setup.Layout.Scan.Configuration
{
    /// <summary>
    /// The graphic configuration of a scan of a layout: its rotation and axes.
    /// </summary>
    public class LayoutScanGraphicConfiguration
    {
        /// <summary>
        /// Gets or sets the rotation of the scan, in degrees.
        /// </summary>
        public double RotationAngle { get; set; }

        /// <summary>
        /// Gets or sets the axes of the scan.
        /// </summary>
        public List<LayoutAxisConfiguration> AxesConfiguration { get; set; } = new List<LayoutAxisConfiguration>();
    }
}
