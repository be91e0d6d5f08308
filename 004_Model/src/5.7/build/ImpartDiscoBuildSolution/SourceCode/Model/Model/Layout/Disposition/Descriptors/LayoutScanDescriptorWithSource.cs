/*
 * Adds a data source descriptor, created with the object, to scan descriptors that read data.
 */
namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutScanDescriptorWithSource : LayoutScanDescriptor
    {
        public LayoutScanDataDescriptor DataDescriptor { get; } = new LayoutScanDataDescriptor();
    }
}
