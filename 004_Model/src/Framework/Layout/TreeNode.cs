/*
 * The base of every layout tree node, holding its name, id, width and height dimensions and a
 * fixed node type. It computes the minimum pixel size of a subtree recursively. A split with
 * Horizontal orientation stacks its children along the height, which sums their heights and takes
 * the widest width. Any other orientation sums widths and takes the tallest height. A leaf reports
 * the MinimumPixels of its own dimension, or 0 when that dimension is null. For example, a
 * Horizontal split whose children need 200x100 and 80x50 reports a width of 200 and a height of
 * 150.
 */
using System;
using System.Linq;

namespace Minoza.Model.Layout.Disposition
{
    internal abstract class TreeNode : ITreeNode
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public IDimension Width { get; set; }
        public IDimension Height { get; set; }

        /// <summary>
        /// NodeType is fixed at construction and decides whether a node is treated as a split
        /// during layout and enumeration.
        /// </summary>
        public NodeType NodeType { get; }

        protected TreeNode(NodeType nodeType)
        {
            NodeType = nodeType;
        }

        public int GetMinimumWidthPixels()
        {
            return GetMinimumWidthPixelsRecursive(this);
        }

        public int GetMinimumHeightPixels()
        {
            return GetMinimumHeightPixelsRecursive(this);
        }

        /// <summary>
        /// Children are measured through their own GetMinimumWidthPixels, so each child applies its
        /// own rule before the parent sums or takes the maximum.
        /// </summary>
        private static int GetMinimumWidthPixelsRecursive(ITreeNode node)
        {
            if (node == null)
            {
                return 0;
            }
            
            if (node.NodeType == NodeType.Split)
            {
                if (((ISplitNode) node).Orientation != Orientation.Horizontal)
                {
                    return ((ISplitNode) node).Children.Sum(childNode => childNode.GetMinimumWidthPixels());
                }

                return ((ISplitNode) node).Children.Max(childNode => childNode.GetMinimumWidthPixels());
            }

            return node.Width?.MinimumPixels ?? 0;
        }

        /// <summary>
        /// This mirrors the width rule with the axes swapped: Horizontal sums heights, and any
        /// other orientation takes the largest height.
        /// </summary>
        private static int GetMinimumHeightPixelsRecursive(ITreeNode node)
        {
            if (node == null)
            {
                return 0;
            }

            if (node.NodeType == NodeType.Split)
            {
                if (((ISplitNode)node).Orientation != Orientation.Horizontal)
                {
                    return ((ISplitNode)node).Children.Max(childNode => childNode.GetMinimumHeightPixels());
                }

                return ((ISplitNode)node).Children.Sum(childNode => childNode.GetMinimumHeightPixels());
            }

            return node.Height?.MinimumPixels ?? 0;
        }
    }
}
