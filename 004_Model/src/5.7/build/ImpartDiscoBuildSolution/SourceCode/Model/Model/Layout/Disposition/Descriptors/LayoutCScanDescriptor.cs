/*
 * Describes a C-scan layout entry with palette, graphic settings, a data source id and a vertical
 * flag. The constructor sets its type to LFMCScan.
 */
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutCScanDescriptor : LayoutScanDescriptorWithSource
    {
        public bool ShowPalette { get; set; }
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();
        public PaletteType PaletteType { get; set; }
        public int DataSourceId { get; set; }
        public bool IsVertical { get; set; }
        public LayoutCScanDescriptor()
        {
            Type = ScanType.LFMCScan;
        }
    }
}
