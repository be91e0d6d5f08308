/*
 * Describes an A-scan layout entry: display flags, signal appearance and color, palette and
 * graphic settings. The constructor fixes its scan type to AScan.
 */
using Minoza.Model.Display;
using Minoza.Model.Display.Palette;
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutAScanDescriptor : LayoutScanDescriptorWithSource
    {
        public bool AllowEnvelope { get; set; }
        public bool ShowReferenceAmplitudeIndicators { get; set; }
        public bool ShowPositionIndicators { get; set; }
        public bool ShowScanReadings { get; set; }
        public bool ShowTimeCorrectedGainCurve { get; set; }
        public bool ShowGainReferenceOverlay { get; set; }
        public bool ShowLegs { get; set; }
        public SignalAppearanceType SignalAppearance { get; set; }
        public BaseUtil.Net.Value.Presentation.Color SignalColor { get; set; }
        public bool ShowCurrentContext { get; set; }
        public bool Projected { get; set; }
        public bool ShowPalette { get; set; }
        /// <summary>
        /// Defaults to 100.0 unless it is set.
        /// </summary>
        public double AmplitudeAxisRange { get; set; } = 100.0;
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();
        public PaletteType PaletteType { get; set; }

        public LayoutAScanDescriptor()
        {
            // Sets the inherited type, which other code can still overwrite through its public
            // setter.
            Type = ScanType.AScan;
        }
    }
}
