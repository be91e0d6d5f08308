/*
 * Describes a scan plan entry with three visualization flags and graphic settings; its type is set
 * to ScanPlan.
 */
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutScanPlanDescriptor : LayoutScanDescriptor
    {
        public bool DisplayProbesAndWedges { get; set; }
        public bool DisplayTimeOfFlightDiffractionVisualization { get; set; }
        public bool DisplayFormationsVisualizations { get; set; }
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();

        public LayoutScanPlanDescriptor()
        {
            Type = ScanType.ScanPlan;
        }
    }
}
