/*
 * Describes a custom scan, whose descriptor carries only its base fields and the Custom type.
 */
namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutCustomScanDescriptor : LayoutScanDescriptor
    {
        public LayoutCustomScanDescriptor()
        {
            Type = ScanType.Custom;
        }
    }
}
