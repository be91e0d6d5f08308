/*
 * Describes an S-scan layout entry with legs and palette flags and graphic settings; the
 * constructor sets its type to SScan.
 */
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutSScanDescriptor : LayoutScanDescriptorWithSource
    {
        public bool ShowLegs { get; set; }
        public bool ShowPalette { get; set; }
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();
        public PaletteType PaletteType { get; set; }

        public LayoutSScanDescriptor()
        {
            Type = ScanType.SScan;
        }
    }
}
