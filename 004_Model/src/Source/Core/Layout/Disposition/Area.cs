/*
 * Defines area nodes for a layout tree: an abstract base records the area type and scan type given
 * at construction, and the custom variant fixes the area type to Custom.
 */
namespace Minoza.Model.Layout.Disposition
{
    internal abstract class AreaNode : TreeNode, IAreaNode
    {
        public AreaType AreaType { get; private set; }

        public ScanType ScanType { get; private set; }

        protected AreaNode(AreaType regionType, ScanType scanType)
            : base(NodeType.Area)
        {
            AreaType = regionType;
            ScanType = scanType;
        }
    }

    internal class CustomNode : AreaNode
    {
        public CustomNode(ScanType scanType)
            : base(AreaType.Custom, scanType)
        {
        }
    }
}
