/*
 * Converts a disposition description into a tree of runtime nodes. Split descriptors become
 * SplitNodes whose children are built recursively, text and C-scan-image areas become CustomNodes,
 * and every other area becomes a ScanNode that holds a scan made by the matching factory. Layout
 * must be set before Build is called. After construction, Build rejects duplicate area ids. When
 * the root is a split, Build then runs a bottom-up pass that gives each split its children's
 * summed pixel limits, and a top-down pass that rebuilds child dimensions so that a zero maximum
 * becomes int.MaxValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Layout.Disposition;
using Minoza.Model.Layout.Disposition.Descriptors;
using Minoza.Model.Layout.Factories;
using Minoza.Model.Playback;
using Minoza.Model.UltrasoundTechnology.Zoom;

namespace Minoza.Model.Layout.Builders
{
    internal class LayoutTreeBuilder : ILayoutTreeBuilder
    {
        /// <summary>
        /// Stands for no upper limit: a maximum of 0 is replaced by this value, and UncheckedSum
        /// clamps its result to it.
        /// </summary>
        private const int DefaultMaximumPixels = int.MaxValue;
        private readonly IZoomCommand _zoomCommand;
        private readonly IPlaybackCommandManager _playbackCommandManager;
        private readonly Func<bool> _showCursors;

        /// <summary>
        /// Gets or sets the layout descriptor.
        /// </summary>
        /// <value>
        /// The layout descriptor.
        /// </value>
        public LayoutRoot Layout { get; set; }

        public LayoutTreeBuilder(IZoomCommand zoomCommand, IPlaybackCommandManager playbackCommandManager, Func<bool> showCursors)
        {
            // Only the zoom command is required here; the playback manager and cursor delegate are
            // stored as given and passed on to the scan factories.
            if (zoomCommand == null)
            {
                throw new ArgumentNullException(nameof(zoomCommand));
            }

            _zoomCommand = zoomCommand;
            _playbackCommandManager = playbackCommandManager;
            _showCursors = showCursors;
        }

        /// <summary>
        /// Builds the layout tree.
        /// </summary>
        /// <returns>Layout tree.</returns>
        public LayoutTree Build()
        {
            // Layout must already be set; if it is null, this line throws a
            // NullReferenceException.
            var layoutTreeRoot = BuildNode(Layout.Root);
            // Ids are checked on the finished tree before any sizing, so a duplicate aborts the
            // build and no tree is returned.
            ValidateUniqueIds(layoutTreeRoot);

            // When the root is a single area there are no splitters, so its dimensions stay as
            // read from the descriptor.
            if (layoutTreeRoot.NodeType == NodeType.Split)
            {
                // Sizing runs bottom-up before scaling runs top-down. The scaling pass reads the
                // split Width and Height values that this pass writes, so the order of the two
                // calls matters.
                CalculateSplittersSizeRecursive((SplitNode)layoutTreeRoot);
                ScaleChildrenProportionRecursive((SplitNode)layoutTreeRoot);
            }

            return new LayoutTree
            {
                LayoutName = Layout.DebugName,
                RootNode = layoutTreeRoot
            };
        }

        private TreeNode BuildNode(LayoutNode layoutArea)
        {
            // Dispatches on NodeType and then casts. A descriptor whose NodeType does not match
            // its class throws InvalidCastException, and any other NodeType throws
            // InvalidOperationException.
            switch (layoutArea.NodeType)
            {
                case NodeType.Area:
                    return BuildRegion((LayoutArea)layoutArea);
                case NodeType.Split:
                    return BuildSplit((LayoutSplit)layoutArea);
                default:
                    throw new InvalidOperationException($"Invalid area type ({layoutArea.NodeType}).");
            }
        }

        private SplitNode BuildSplit(LayoutSplit layoutSplit)
        {
            // The child count sizes the split in advance. AssignArea then fills slots 0 to n-1 in
            // descriptor order, so the tree keeps the descriptor's child order.
            var splitNode = new SplitNode(layoutSplit.Orientation, layoutSplit.ChildNodes.Count)
            {
                Height = layoutSplit.Height,
                Width = layoutSplit.Width,
            };
            var areaIndex = 0;

            foreach (var childNode in layoutSplit.ChildNodes)
            {
                // Nested splits are built depth-first and fully finished before they are placed in
                // their slot.
                var treeNode = BuildNode(childNode);
                splitNode.AssignArea(areaIndex++, treeNode);
            }

            return splitNode;
        }

        private AreaNode BuildRegion(LayoutArea layoutRegion)
        {
            // Every area needs a scan descriptor, because both the node kind and the id come from
            // it.
            if (layoutRegion.ScanDescriptor == null)
            {
                throw new InvalidOperationException("A layout region must have a scan descriptor.");
            }

            AreaNode returnNode;
            // Text and C-scan-image areas get a CustomNode with no scan object and no Selected
            // flag; every other type gets a ScanNode with a scan attached below.
            if (layoutRegion.ScanDescriptor.Type == ScanType.Text || layoutRegion.ScanDescriptor.Type == ScanType.CScanImage)
            {
                returnNode = new CustomNode(layoutRegion.ScanDescriptor.Type)
                {
                    Id = layoutRegion.ScanDescriptor.ScanId,
                    Name = layoutRegion.ScanDescriptor.Name,
                    Height = layoutRegion.Height,
                    Width = layoutRegion.Width,
                };
            }
            else
            {
                var scanNode = new ScanNode(layoutRegion.ScanDescriptor.Type)
                {
                    Id = layoutRegion.ScanDescriptor.ScanId,
                    Name = layoutRegion.ScanDescriptor.Name,
                    Height = layoutRegion.Height,
                    Width = layoutRegion.Width,
                    Selected = layoutRegion.Selected,
                };
                // Height and Width are set on the node before this call because the scan-plan
                // branch reads them from the node.
                AssignScan(scanNode, layoutRegion.ScanDescriptor);
                returnNode = scanNode;
            }

            return returnNode;
        }

        private void AssignScan(ScanNode scanNode, LayoutScanDescriptor scanDescriptor)
        {
            // Each case casts the descriptor to its type-specific class, copies its graphic
            // rotation angle onto the node, and attaches the scan made by the factory. A
            // descriptor whose Type does not match its class throws InvalidCastException at the
            // cast.
            switch (scanDescriptor.Type)
            {
                case ScanType.AScan:
                    var aScanDescriptor = (LayoutAScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = aScanDescriptor.GraphicConfiguration.RotationAngle;
                    var gateAScan = AScanFactory.Create(_showCursors, aScanDescriptor, _zoomCommand);
                    scanNode.AssignScan(gateAScan);
                    break;
                case ScanType.BScan:
                    var bScanDescriptor = (LayoutBScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = bScanDescriptor.GraphicConfiguration.RotationAngle;
                    var bScan = BScanFactory.Create(_showCursors, bScanDescriptor, _zoomCommand);
                    scanNode.AssignScan(bScan);
                    break;
                case ScanType.CScan:
                    var cScanDescriptor = (LayoutCScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = cScanDescriptor.GraphicConfiguration.RotationAngle;
                    // Only the C-scan factory also receives the playback command manager.
                    var cScan = CScanFactory.Create(_showCursors, cScanDescriptor, _zoomCommand, _playbackCommandManager);
                    scanNode.AssignScan(cScan);
                    break;
                case ScanType.SScan:
                    var sScanDescriptor = (LayoutSScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = sScanDescriptor.GraphicConfiguration.RotationAngle;
                    var sScan = SScanFactory.Create(_showCursors, sScanDescriptor, _zoomCommand);
                    scanNode.AssignScan(sScan);
                    break;
                case ScanType.TFMScan:
                    var tfmAScanDescriptor = (LayoutTotalFocusingMethodAScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = tfmAScanDescriptor.GraphicConfiguration.RotationAngle;
                    var tfmAscan = TFMAscanFactory.Create(_showCursors, tfmAScanDescriptor, _zoomCommand);
                    scanNode.AssignScan(tfmAscan);
                    break;
                case ScanType.TFMEndScan:
                    var tfmEndscanDescriptor = (LayoutTotalFocusingMethodEndScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = tfmEndscanDescriptor.GraphicConfiguration.RotationAngle;
                    var tfmEndScan = TFMEndScanFactory.Create(_showCursors, tfmEndscanDescriptor, _zoomCommand);
                    scanNode.AssignScan(tfmEndScan);
                    break;
                // Both TFM scrolling types share one descriptor class and one factory.
                case ScanType.TFMScrollingScan:
                case ScanType.TFMParallelScrollingScan:
                    var tfmScrollingScanDescriptor = (LayoutTotalFocusingMethodScrollingScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = tfmScrollingScanDescriptor.GraphicConfiguration.RotationAngle;
                    var tfmScrollingScan = TFMScrollingScanFactory.Create(_showCursors, tfmScrollingScanDescriptor, _zoomCommand);
                    scanNode.AssignScan(tfmScrollingScan);
                    break;
                case ScanType.ScanPlan:
                    var scanPlanDescriptor = (LayoutScanPlanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = scanPlanDescriptor.GraphicConfiguration.RotationAngle;
                    // The scan plan is sized from the node's height and width dimensions and does
                    // not receive the cursor delegate.
                    var scanPlan = ScanPlanFactory.Create(scanPlanDescriptor, scanNode.Height, scanNode.Width, _zoomCommand);
                    scanNode.AssignScan(scanPlan);
                    break;
                case ScanType.EnvelopeScan:
                    var envelopeScanDescriptor = (LayoutEnvelopeScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = envelopeScanDescriptor.GraphicConfiguration.RotationAngle;
                    // The envelope scan is built from its descriptor alone, with no cursor or zoom
                    // wiring.
                    var envelopeScan = EnvelopeScanFactory.Create(envelopeScanDescriptor);
                    scanNode.AssignScan(envelopeScan);
                    break;
                case ScanType.EndScan:
                    var endScanDescriptor = (LayoutEndScanDescriptor)scanDescriptor;
                    scanNode.RotationAngle = endScanDescriptor.GraphicConfiguration.RotationAngle;
                    var endScan = EndScanFactory.Create(_showCursors, endScanDescriptor, _zoomCommand);
                    scanNode.AssignScan(endScan);
                    break;
                default:
                    // Any ScanType without a case, such as a newly added enum value, throws here
                    // and aborts the whole build.
                    throw new NotSupportedException($"Invalid or unsupported scan type '{scanDescriptor.Type}'.");
            }
        }

        private static void ValidateUniqueIds(ITreeNode rootNode)
        {
            // HashSet.Add returns false for a repeat, and that is how a duplicate is found. For
            // example, areas with ids 1, 2, 1 fail on the third id with "duplicate: 1". Ids of
            // split nodes are not checked.
            var identifiers = new HashSet<int>();
            var regionNodes = FlatEnumerate(rootNode).Where(n => n.NodeType == NodeType.Area);

            foreach (var regionNode in regionNodes)
            {
                if (!identifiers.Add(regionNode.Id))
                {
                    var message = $"All regions must have unique identifiers (duplicate: {regionNode.Id}).";
                    throw new InvalidOperationException(message);
                }
            }
        }

        /// <summary>
        /// Calculates node size with consideration of the divider and border divider size.
        /// </summary>
        /// <param name="splitNode">Node to be calculate</param>
        private static void CalculateSplittersSizeRecursive(SplitNode splitNode)
        {
            // Nested splits are resolved first (post-order), so each one already carries its
            // summed limits when this split adds up its children.
            foreach (var childLayoutSplitter in splitNode.Children.Where(c => c.NodeType == NodeType.Split))
            {
                // Recursive call to calculate internal split with a new size
                CalculateSplittersSizeRecursive((SplitNode)childLayoutSplitter);
            }

            // For a vertical split, child heights are summed. For example, minimums of 100 and 50
            // with maximums of 300 and 0 give a minimum of 150 and a maximum of 300; only a
            // maximum total of exactly 0 becomes int.MaxValue. Otherwise the height is replaced by
            // Dimension.Fill, and the descriptor's value is discarded.
            splitNode.Height = splitNode.Orientation == Orientation.Vertical
                ? new Dimension
                {
                    LayoutProportion = splitNode.Height.LayoutProportion,
                    MinimumPixels = UncheckedSum(splitNode.Children.Select(treeNode => treeNode.Height.MinimumPixels)),
                    MaximumPixels = NonZeroOrDefault(UncheckedSum(splitNode.Children.Select(treeNode => treeNode.Height.MaximumPixels)), DefaultMaximumPixels),
                    IsMultiLastNode = splitNode.Height.IsMultiLastNode
                }
                : Dimension.Fill;

            // The same rule applies to widths for horizontal splits. A split whose orientation is
            // neither of the two ends up with Dimension.Fill on both axes.
            splitNode.Width = splitNode.Orientation == Orientation.Horizontal
                ? new Dimension
                {
                    LayoutProportion = splitNode.Width.LayoutProportion,
                    MinimumPixels = UncheckedSum(splitNode.Children.Select(treeNode => treeNode.Width.MinimumPixels)),
                    MaximumPixels = NonZeroOrDefault(UncheckedSum(splitNode.Children.Select(treeNode => treeNode.Width.MaximumPixels)), DefaultMaximumPixels),
                    IsMultiLastNode = splitNode.Width.IsMultiLastNode
                }
                : Dimension.Fill;
        }

        /// <summary>
        /// Walks top-down. On each axis, a child's dimension is rebuilt only when its parent split
        /// has a positive LayoutProportion on that axis. The rebuild keeps the child's proportion
        /// and multi-last flag and turns a zero maximum into int.MaxValue.
        /// </summary>
        private static void ScaleChildrenProportionRecursive(ISplitNode splitNode)
        {
            // Children are cast to TreeNode so their Width and Height can be reassigned.
            foreach (var child in splitNode.Children.Cast<TreeNode>())
            {
                // For example, a child width with MaximumPixels 0 under a split whose width
                // proportion is 2 gets MaximumPixels int.MaxValue. Under a split whose proportion
                // is 0, the child's width is left as it was.
                if (splitNode.Width.LayoutProportion > 0)
                {
                    child.Width = new Dimension(child.Width)
                    {
                        LayoutProportion = child.Width.LayoutProportion,
                        MaximumPixels = NonZeroOrDefault(child.Width.MaximumPixels, DefaultMaximumPixels),
                        IsMultiLastNode = child.Width.IsMultiLastNode
                    };
                }

                if (splitNode.Height.LayoutProportion > 0)
                {
                    child.Height = new Dimension(child.Height)
                    {
                        LayoutProportion = child.Height.LayoutProportion,
                        MaximumPixels = NonZeroOrDefault(child.Height.MaximumPixels, DefaultMaximumPixels),
                        IsMultiLastNode = child.Height.IsMultiLastNode
                    };
                }

                // The recursion runs after this child's own dimensions are rebuilt, so the nested
                // split's proportion checks see the updated values.
                if (child.NodeType == NodeType.Split)
                {
                    ScaleChildrenProportionRecursive((SplitNode)child);
                }
            }
        }

        private static IEnumerable<ITreeNode> FlatEnumerate(ITreeNode node)
        {
            // A null node yields nothing, so a null child does not break the enumeration.
            if (node == null)
            {
                yield break;
            }

            // Pre-order: each node is yielded before its descendants, so ids are checked
            // depth-first in child order.
            yield return node;

            if (node.NodeType == NodeType.Split)
            {
                foreach (var childNode in ((ISplitNode)node).Children.SelectMany(FlatEnumerate))
                {
                    yield return childNode;
                }
            }
        }

        /// <summary>
        /// Treats 0 as unset. For example, NonZeroOrDefault(0, int.MaxValue) gives int.MaxValue,
        /// while 250 stays 250.
        /// </summary>
        private static int NonZeroOrDefault(int value, int defaultValue)
        {
            return value == 0 ? defaultValue : value;
        }

        /// <summary>
        /// Adds in a long so the int sum cannot wrap, then clamps the result to the range from
        /// minValue to maxValue. For example, two maximums of int.MaxValue add to 4294967294 and
        /// return int.MaxValue. An empty sequence returns 0.
        /// </summary>
        private static int UncheckedSum(IEnumerable<int> sequence, int minValue = int.MinValue, int maxValue = DefaultMaximumPixels)
        {
            var sum = 0L;
            foreach (var value in sequence)
            {
                sum += value;
            }
            return (int)Math.Max(minValue, Math.Min(maxValue, sum));
        }
    }
}
