/*
 * Describes an envelope scan with indicator flags and graphic settings; the constructor sets its
 * type to Envelope.
 */
using Minoza.Model.Layout.Disposition.Configuration;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutEnvelopeScanDescriptor : LayoutScanDescriptorWithSource
    {
        public bool ShowReferenceAmplitudeIndicators { get; set; }
        public bool ShowPositionIndicators { get; set; }
        public LayoutScanGraphicConfiguration GraphicConfiguration { get; } = new LayoutScanGraphicConfiguration();

        public LayoutEnvelopeScanDescriptor()
        {
            Type = ScanType.Envelope;
        }
    }
}
