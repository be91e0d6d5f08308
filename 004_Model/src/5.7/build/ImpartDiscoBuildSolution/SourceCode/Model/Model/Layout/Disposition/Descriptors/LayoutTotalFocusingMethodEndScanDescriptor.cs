/*
 * Describes a total focusing method end scan with palette and graphic settings, fixing its type to
 * TotalFocusingMethodEnd.
 */
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutTotalFocusingMethodEndScanDescriptor : LayoutScanDescriptorWithSource
    {
        public bool ShowPalette { get; set; }
        /// <summary>
        /// Get-only, so the pipeline choice is fixed when the descriptor is constructed.
        /// </summary>
        public bool UseLegacyPipeline { get; }
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();
        public PaletteType PaletteType { get; set; }

        public LayoutTotalFocusingMethodEndScanDescriptor(bool useLegacyPipeline)
        {
            Type = ScanType.TotalFocusingMethodEnd;
            UseLegacyPipeline = useLegacyPipeline;
        }
    }
}
