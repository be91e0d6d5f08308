/*
 * A split node with a fixed number of child slots, set when it is built and filled one by one by
 * index. Each slot stays null until AssignArea fills it, and Children returns the backing array as
 * a read-only list.
 */
using System;
using System.Collections.Generic;

namespace Minoza.Model.Layout.Disposition
{
    internal class SplitNode : TreeNode, ISplitNode
    {
        private readonly ITreeNode[] _nodes;
        public IReadOnlyList<ITreeNode> Children => _nodes;

        public Orientation Orientation { get; }

        /// <summary>
        /// Rejects counts below 1, so a split always has at least one slot. A count of 3, for
        /// example, creates slots 0, 1 and 2.
        /// </summary>
        public SplitNode(Orientation orientation, int areaCount) : base(NodeType.Split)
        {
            if (areaCount < 1)
            {
                throw new ArgumentOutOfRangeException("areaCount", "AreaCount must be greater than 0.");
            }

            Orientation = orientation;
            _nodes = new ITreeNode[areaCount];
        }

        /// <summary>
        /// Valid indexes run from 0 to Length - 1. Assigning the same index twice overwrites the
        /// earlier node.
        /// </summary>
        public void AssignArea(int areaIndex, ITreeNode node)
        {
            if (_nodes == null)
            {
                throw new InvalidOperationException("This node has not been split yet.");
            }

            if (areaIndex < 0 || areaIndex >= _nodes.Length)
            {
                throw new ArgumentOutOfRangeException("areaIndex", areaIndex, "AreaIndex must be between 0 and " + _nodes.Length + ".");
            }

            _nodes[areaIndex] = node;
        }
    }
}
