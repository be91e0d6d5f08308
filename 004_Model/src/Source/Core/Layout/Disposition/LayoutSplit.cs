/*
 * Interior layout node that divides its space along one orientation among an ordered list of
 * children; the list can be edited but not replaced.
 */
using System.Collections.Generic;

namespace Minoza.Model.Layout.Disposition
{
    public class LayoutSplit : LayoutNode
    {
        public Orientation Orientation { get; set; }

        public IList<LayoutNode> ChildNodes { get; } = new List<LayoutNode>();

        public LayoutSplit()
        {
            NodeType = NodeType.Split;
        }
    }
}
