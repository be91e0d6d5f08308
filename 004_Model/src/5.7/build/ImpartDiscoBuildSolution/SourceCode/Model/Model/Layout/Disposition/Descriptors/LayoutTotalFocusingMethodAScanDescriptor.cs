/*
 * Describes a total focusing method A-scan with graphic settings; its type is set to
 * TotalFocusingMethodAscan.
 */
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutTotalFocusingMethodAScanDescriptor : LayoutScanDescriptorWithSource
    {
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();

        public LayoutTotalFocusingMethodAScanDescriptor()
        {
            Type = ScanType.TotalFocusingMethodAscan;
        }
    }
}
