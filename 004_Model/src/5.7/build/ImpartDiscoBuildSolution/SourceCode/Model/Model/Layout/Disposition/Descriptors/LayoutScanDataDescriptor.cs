/*
 * Identifies a scan's data source by patch, group, context and gate ids, data type, and
 * current-group and multi-group flags.
 */
using Minoza.Model.Data;

namespace Minoza.Model.Layout.Disposition.Descriptors
{
    internal class LayoutScanDataDescriptor
    {
        public bool UseCurrentGroup { get; set; }
        public bool IsMultiGroup { get; set; }
        public int PatchId { get; set; }
        public int GroupId { get; set; }
        public int ContextId { get; set; }
        public int GateId { get; set; }
        public DataType DataType { get; set; }
    }
}
