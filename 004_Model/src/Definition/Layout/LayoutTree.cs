/*
 * Holds the root of a layout tree and answers queries about its scan leaves through a depth-first
 * walk. ScanCount and ScanNodes both re-walk the whole tree on every access, and ScanNodes builds
 * a new list each time.
 */
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Layout.Disposition;

namespace Minoza.Model.Layout.Disposition
{
    public class LayoutTree : ILayoutTree
    {
        /// <summary>
        /// Used as the name when none is assigned.
        /// </summary>
        public string LayoutName { get; set; } = "AnonymousLayout";

        public int ScanCount => FlatEnumerate(RootNode, IsScan).Count();

        internal TreeNode RootNode { get; set; }

        ITreeNode ILayoutTree.RootNode => RootNode;

        public IReadOnlyList<IScanNode> ScanNodes => FlatEnumerate(RootNode, IsScan).Cast<IScanNode>().ToList();

        /// <summary>
        /// Walks the tree in pre-order and yields each matching node before its descendants. Only
        /// Split nodes are descended into. A null node yields nothing, so empty split slots are
        /// skipped.
        /// </summary>
        private static IEnumerable<ITreeNode> FlatEnumerate(ITreeNode node, System.Func<ITreeNode, bool> predicate)
        {
            if (node == null)
                yield break;
            if (predicate(node))
            {
                yield return node;
            }

            if (node.NodeType == NodeType.Split)
            {
                foreach (var r in ((ISplitNode)node).Children.SelectMany(c => FlatEnumerate(c, predicate)))
                {
                    yield return r;
                }
            }
        }

        /// <summary>
        /// A node counts as a scan only when it is an Area node whose AreaType is Scan.
        /// </summary>
        private static bool IsScan(ITreeNode node)
        {
            return node != null && node.NodeType == NodeType.Area && ((IAreaNode) node).AreaType == AreaType.Scan;
        }
    }
}
