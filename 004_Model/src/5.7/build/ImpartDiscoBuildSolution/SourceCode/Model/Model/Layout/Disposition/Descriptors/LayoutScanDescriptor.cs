/*
 * Holds the scan type, id and name that all layout scan descriptors share.
 */
namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal abstract class LayoutScanDescriptor
    {
        public ScanType Type { get; set; }
        public int ScanId { get; set; }
        public string Name { get; set; }
    }
}
