/*
 * Layout leaf that carries a scan descriptor and a selection flag; the constructor marks it as an
 * Area node and starts it unselected.
 */
using Minoza.Model.Layout.Disposition.Descriptors;

namespace Minoza.Model.Layout.Disposition
{
    internal class LayoutArea : LayoutNode
    {
        public LayoutScanDescriptor ScanDescriptor { get; set; }

        public bool Selected { get; set; }

        public LayoutArea()
        {
            NodeType = NodeType.Area;
            Selected = false;
        }
    }
}
