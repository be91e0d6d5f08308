/*
 * Describes a total focusing method scrolling scan with a projection type, palette and graphic
 * settings. The constructor argument picks its scan type.
 */
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Disposition.Configuration;
using Minoza.Model.Layout.Scans;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutTotalFocusingMethodScrollingScanDescriptor : LayoutScanDescriptorWithSource
    {
        public TotalFocusingMethodProjectionType ProjectionType { get; set; }
        public bool ShowPalette { get; set; }
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();
        public PaletteType PaletteType { get; set; }

        public LayoutTotalFocusingMethodScrollingScanDescriptor(bool isTopScan)
        {
            // true gives TotalFocusingMethodScrollingTop and false gives
            // TotalFocusingMethodScrollingBottom.
            Type = isTopScan ? ScanType.TotalFocusingMethodScrollingTop : ScanType.TotalFocusingMethodScrollingBottom;
        }
    }
}
