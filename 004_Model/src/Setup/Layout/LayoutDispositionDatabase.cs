/*
 * Builds the screen layout trees for scan views. Each public method or property makes fresh
 * LayoutItemDispositionScan leaves (A, B, C, S, end, envelope, TFM, scan plan, readings and custom
 * nodes) and arranges them under LayoutItemDispositionSplit nodes with a horizontal or vertical
 * orientation. The root goes into a LayoutDisposition: its Scan holds a lone leaf, or its Split
 * holds the tree. The private Create*Node factories fill each leaf's descriptor, axes, cursors,
 * zoom and data descriptor through CreateScanNode, CreateAxisConfiguration and
 * CreateDataDescriptor. Multi-group builders pass a ref scanId counter through the AddMultiple*
 * helpers so ids stay sequential, and they set each leaf's data descriptor to a fixed group with
 * IsMultiGroup on. Nothing is cached: every call returns new objects, and the caller may change
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Setup.Layout;
using Minoza.Model.Setup.Layout.NodeDefinitions;
using Minoza.Model.Setup.Layout.Scan.Configuration;
using Minoza.Model.Setup.Layout.Scan.Descriptors;

namespace Minoza.Model.Layout
{
    public static class LayoutDispositionDatabase
    {
        /// <summary>
        /// Fixed ids for the panes that are not scans. Readings nodes always get 1000 and
        /// indication tables 1001. Spacers are based on 1100: CreateAB and the calibration layouts
        /// use 1100 itself, while AddMultipleCscan adds the already incremented scanId, so the
        /// spacer after scan id 0 gets 1101. These values sit well above the ids 0, 1, 2 and so on
        /// that the builders here give to scan nodes.
        /// </summary>
        public const int DefaultReadingsNodeId = 1000;
        public const int DefaultIndicationTableNodeId = 1001;
        public const int DefaultSpacerNodeStartId = 1100;

        /// <summary>
        /// The maximum number of pixel that a CScan is allowed to get when the layout contains a single context.
        /// </summary>
        /// <remarks>
        /// This is used to ensure A/B Scans have enough space to be viewed.
        /// </remarks>
        private const int CScanSingleContextMaximumPixels = 30;

        // Default width for the graduation rulers that shows up around the scans
        private const int DefaultRulerSize = 29;

        /// <summary>
        /// Fallback returned by the multi-group builders when their lists are null or empty, and by
        /// CreateMultiTFMEnd for group counts it does not handle. It holds a single custom scan
        /// leaf with id 0 in Scan and leaves Split unset, so callers get a one-pane layout rather
        /// than null.
        /// </summary>
        public static LayoutDisposition CreateEmptyLayout()
        {
            return new LayoutDisposition()
                       {
                           DebugName = "Empty", Scan = CreateCustomScanNode(0, "Empty"),
                       };
        }

        /// <summary>
        /// Goes through CreateDispositionWithVerticalSplit, so the indication table factory runs
        /// only when showIndicationTable is true. Without the table, the A-scan leaf becomes the
        /// disposition's Scan; with it, both leaves sit in one vertical split. The A-scan has id 0,
        /// no rotation, cursors, envelope, the TCG curve, current context, axis zoom, gate
        /// indicators, an amplitude range of 100 and the gain overlay.
        /// </summary>
        public static LayoutDisposition CreateA(bool showIndicationTable)
        {
            return CreateDispositionWithVerticalSplit(
                "A",
                showIndicationTable,
                () => CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true),
                CreateIndicationTableNode);
        }

        /// <summary>
        /// Same single-leaf-or-split scheme as CreateA, built around a B-scan with id 0. Its
        /// ultrasound ruler is shown and inverted, with zoom. The probe and scan index axes show
        /// their rulers and zoom, its width proportion is 1, its palette is shown and it has no
        /// rotation.
        /// </summary>
        public static LayoutDisposition CreateB(bool showIndicationTable)
        {
            return CreateDispositionWithVerticalSplit(
                "B",
                showIndicationTable,
                () => CreateBScanNode(0, true, true, true, true, 1, true, 0),
                CreateIndicationTableNode);
        }

        /// <summary>
        /// Same single-leaf-or-split scheme as CreateA, built around a C-scan with id 0. It shows
        /// the colour palette, follows the current group (group 0 is only a placeholder), reads
        /// data source 0, shows its probe index axis, has no rotation and lies horizontal with
        /// width proportion 1.
        /// </summary>
        public static LayoutDisposition CreateC(bool showIndicationTable)
        {
            return CreateDispositionWithVerticalSplit(
                "C",
                showIndicationTable,
                () => CreateCScanNode(0, true, PaletteType.Colors, 0, true, 0, true, 0, false, 1),
                CreateIndicationTableNode);
        }

        /// <summary>
        /// Layout with a single custom R-scan leaf with id 0 and no split.
        /// </summary>
        public static LayoutDisposition CreateR()
        {
            var rScanNode = CreateRScanNode(0);
            return new LayoutDisposition { DebugName = "R", Scan = rScanNode };
        }

        /// <summary>
        /// Layout with a single S-scan leaf with id 0. It is unrotated, shows its ruler and
        /// palette, follows the current group, has cursors and zoom on all three axes, and shows
        /// gate indicators.
        /// </summary>
        public static LayoutDisposition CreateS()
        {
            var sScanNode = CreateSScanNode(0, 0, true, 1, true, 0, true, true, true, true, true, true);
            return new LayoutDisposition { DebugName = "S", Scan = sScanNode };
        }

        /// <summary>
        /// The A-scan is rotated by 90 and placed first in a horizontal split. A fixed 3-pixel
        /// spacer follows it, then the B-scan.
        /// </summary>
        public static LayoutDisposition CreateAB()
        {
            var ascanNode = CreateAScanNode(0, 90, true, false, false, true, true, true, false, false, true, true, 100, true);

            var spacerNode = CreateSpacerNode(DefaultSpacerNodeStartId, OrientationType.Horizontal, 3);
            // This B-scan hides its ultrasound ruler and that axis's zoom but keeps the scan index
            // rulers. It gets a width proportion of 2 against the A-scan's 1, so it is given the
            // larger share of the row.
            var bscanNode = CreateBScanNode(1, false, true, false, true, 2, true, 0);

            var splitNode = CreateSplitNode(OrientationType.Horizontal);
            splitNode.ScanChildNodes.Add(ascanNode);
            splitNode.ScanChildNodes.Add(spacerNode);
            splitNode.ScanChildNodes.Add(bscanNode);

            return new LayoutDisposition { DebugName = "AB", Split = splitNode };
        }

        /// <summary>
        /// An A-scan and a C-scan are stacked in one vertical split. When requested, the indication
        /// table is added as a third scan child after them, so it comes last in the list.
        /// </summary>
        public static LayoutDisposition CreateAC(bool showIndicationTable)
        {
            var ascanNode = CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true);
            var cscanNode = CreateCScanNode(1, true, PaletteType.Colors, 0, true, 0, true, 0, false, 1);

            var splitNode = CreateSplitNode(OrientationType.Vertical);
            splitNode.ScanChildNodes.Add(ascanNode);
            splitNode.ScanChildNodes.Add(cscanNode);

            if (showIndicationTable)
            {
                var indicationTableNode = CreateIndicationTableNode();
                splitNode.ScanChildNodes.Add(indicationTableNode);
            }

            return new LayoutDisposition { DebugName = "AC", Split = splitNode };
        }

        /// <summary>
        /// The A-scan, rotated by 90, and an S-scan with width proportion 2 and a shown palette
        /// form a horizontal row. That row becomes the root unless the indication table is wanted.
        /// </summary>
        public static LayoutDisposition CreateAS(bool showIndicationTable)
        {
            var ascanNode = CreateAScanNode(0, 90, true, false, false, true, true, true, false, false, true, true, 100, true);
            var sscanNode = CreateSScanNode(1, 0, true, 2, true, 0, true, true, true, true, true, true);

            var splitNode = CreateSplitNode(OrientationType.Horizontal);
            splitNode.ScanChildNodes.Add(ascanNode);
            splitNode.ScanChildNodes.Add(sscanNode);

            LayoutItemDispositionSplit rootNode;
            // With the table, the A|S row is nested as a splitter child of a new vertical root,
            // and the table becomes that root's scan child. Without it, the row itself is returned
            // as Split.
            if (showIndicationTable)
            {
                var indicationTableNode = CreateIndicationTableNode();
                var rootSplitNode = CreateSplitNode(OrientationType.Vertical);
                rootSplitNode.SplitterChildNodes.Add(splitNode);
                rootSplitNode.ScanChildNodes.Add(indicationTableNode);

                rootNode = rootSplitNode;
            }
            else
            {
                rootNode = splitNode;
            }

            return new LayoutDisposition { DebugName = "AS", Split = rootNode };
        }

        /// <summary>
        /// A-scan and end scan in a vertical split. The end scan gets a height proportion of 2
        /// (CreateEndScanNode uses its second argument for height, not width) and shows its
        /// palette.
        /// </summary>
        public static LayoutDisposition CreateAEnd()
        {
            var ascanNode = CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true);
            var endScanNode = CreateEndScanNode(1, 2, true);

            var splitNode = CreateSplitNode(OrientationType.Vertical);
            splitNode.ScanChildNodes.Add(ascanNode);
            splitNode.ScanChildNodes.Add(endScanNode);

            return new LayoutDisposition { DebugName = "AEnd", Split = splitNode };
        }

        /// <summary>
        /// The two C-scans differ only in palette and data source. The first uses
        /// PaletteType.Colors on source 0, the second PaletteType.AmplitudeAndPhase on source 1;
        /// both follow the current group. An optional table goes last in the same vertical split.
        /// </summary>
        public static LayoutDisposition CreateACC(bool showIndicationTable)
        {
            var ascanNode = CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true);
            var cscanNode = CreateCScanNode(1, true, PaletteType.Colors, 0, true, 0, true, 0, false, 1);
            var secondCscanNode = CreateCScanNode(2, true, PaletteType.AmplitudeAndPhase, 0, true, 1, true, 0, false, 1);

            var splitNode = CreateSplitNode(OrientationType.Vertical);
            splitNode.ScanChildNodes.Add(ascanNode);
            splitNode.ScanChildNodes.Add(cscanNode);
            splitNode.ScanChildNodes.Add(secondCscanNode);

            if (showIndicationTable)
            {
                var indicationTableNode = CreateIndicationTableNode();
                splitNode.ScanChildNodes.Add(indicationTableNode);
            }

            return new LayoutDisposition { DebugName = "ACC", Split = splitNode };
        }

        /// <summary>
        /// A and S sit side by side in a horizontal split, which becomes the splitter child of a
        /// vertical root. The C-scan and, when asked for, the indication table are that root's scan
        /// children.
        /// </summary>
        public static LayoutDisposition CreateACS(bool showIndicationTable)
        {
            var ascanNode = CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true);
            var sscanNode = CreateSScanNode(1, 0, true, 1, true, 0, true, true, true, true, true, true);
            var cscanNode = CreateCScanNode(2, true, PaletteType.Colors, 0, true, 0, true, 0, false, 1);

            var topNode = CreateSplitNode(OrientationType.Horizontal);
            topNode.ScanChildNodes.Add(ascanNode);
            topNode.ScanChildNodes.Add(sscanNode);

            var rootSplitNode = CreateSplitNode(OrientationType.Vertical);
            rootSplitNode.SplitterChildNodes.Add(topNode);
            rootSplitNode.ScanChildNodes.Add(cscanNode);

            if (showIndicationTable)
            {
                var indicationTableNode = CreateIndicationTableNode();
                rootSplitNode.ScanChildNodes.Add(indicationTableNode);
            }

            return new LayoutDisposition { DebugName = "ACS", Split = rootSplitNode };
        }

        /// <summary>
        /// A, B and C leaves, with ids 0, 1 and 2, are stacked in one vertical split. The optional
        /// indication table is added as a fourth scan child after them.
        /// </summary>
        public static LayoutDisposition CreateABC(bool showIndicationTable)
        {
            var ascanNode = CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true);
            var bscanNode = CreateBScanNode(1, true, true, true, true, 1, true, 0);
            var cscanNode = CreateCScanNode(2, true, PaletteType.Colors, 0, true, 0, true, 0, false, 1);

            // Yes, root node is actually a split node.
            var splitNode = CreateSplitNode(OrientationType.Vertical);
            splitNode.ScanChildNodes.Add(ascanNode);
            splitNode.ScanChildNodes.Add(bscanNode);
            splitNode.ScanChildNodes.Add(cscanNode);

            if (showIndicationTable)
            {
                var indicationTableNode = CreateIndicationTableNode();
                splitNode.ScanChildNodes.Add(indicationTableNode);
            }

            return new LayoutDisposition { DebugName = "ABC", Split = splitNode };
        }

        /// <summary>
        /// The nodes are passed to CreateLayoutWithFourScans in quadrant order. The C-scan goes
        /// top-left, the S-scan top-right, the B-scan bottom-left and the A-scan, rotated by 90,
        /// bottom-right. The final 2 sets the top row's width proportion, while the C-scan and
        /// B-scan also carry width proportion 2 inside their rows.
        /// </summary>
        public static LayoutDisposition CreateABCS()
        {
            var ascanNode = CreateAScanNode(0, 90, true, false, false, true, true, true, false, false, true, true, 100, true);
            var bscanNode = CreateBScanNode(1, true, true, true, true, 2, true, 0);
            var sscanNode = CreateSScanNode(2, 0, true, 1, false, 0, true, true, true, true, true, true);
            var cscanNode = CreateCScanNode(3, true, PaletteType.Colors, 0, true, 0, true, 0, false, 2);

            return CreateLayoutWithFourScans("ABCS", cscanNode, sscanNode, bscanNode, ascanNode, 2);
        }

        /// <summary>
        /// Quadrant order is S top-left, A top-right, R bottom-left and C bottom-right, and the top
        /// row keeps the default proportion of 1. This A-scan differs from the one in CreateA only
        /// in that the TCG curve is off.
        /// </summary>
        public static LayoutDisposition CreateACRS()
        {
            var ascanNode = CreateAScanNode(0, 0, true, false, false, true, false, true, false, false, true, true, 100, true);
            var cscanNode = CreateCScanNode(1, true, PaletteType.Colors, 0, true, 0, true, 0, false, 1);
            var rscanNode = CreateRScanNode(2);
            var sscanNode = CreateSScanNode(3, 0, true, 1, true, 0, true, true, true, true, true, true);

            return CreateLayoutWithFourScans("ACRS", sscanNode, ascanNode, rscanNode, cscanNode);
        }

        /// <summary>
        /// A over B. The top row holds an A-scan and an S-scan, and the S-scan shows its palette.
        /// </summary>
        public static LayoutDisposition CreateABS()
        {
            LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, true, false, false, true, true, true, false, false, true, true, 100, true);
            LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, true, 2, true, 0, true, true, true, true, true, true);

            // The two top leaves get equal proportions of 0.5, which replaces the value 1 that
            // CreateAScanNode sets and the value 2 passed to CreateSScanNode.
            ascanNode.Width.LayoutProportion = 0.5;
            sscanNode.Width.LayoutProportion = 0.5;

            var bscanNode = CreateBScanNode(2, true, true, true, true, 1, true, 0);

            var top_splitNode = CreateSplitNode(OrientationType.Horizontal);
            top_splitNode.ScanChildNodes.Add(ascanNode);
            top_splitNode.ScanChildNodes.Add(sscanNode);

            // The single B-scan still gets its own horizontal split, so the vertical root holds
            // only splitter children (top row, then bottom row) and no scan children.
            var bottom_splitNode = CreateSplitNode(OrientationType.Horizontal);
            bottom_splitNode.ScanChildNodes.Add(bscanNode);

            var rootNode = CreateSplitNode(OrientationType.Vertical);
            rootNode.SplitterChildNodes.Add(top_splitNode);
            rootNode.SplitterChildNodes.Add(bottom_splitNode);

            return new LayoutDisposition { DebugName = "ABS", Split = rootNode };
        }

        /// <summary>
        /// Creates S Multi Scan Layout depending of the list of group Id active on the Multi TX/RX.
        /// </summary>
        /// <param name="groupIds">List of group Id.</param>
        /// <returns></returns>
        public static LayoutDisposition CreateMultiAS(IReadOnlyList<uint> groupIds)
        {
            // A null or empty group list gives the one-pane empty layout, and no split is built.
            if ((groupIds == null) || (groupIds.Count == 0))
            {
                return CreateEmptyLayout();
            }

            // scanId is shared with AddMultipleSscan by ref. The A-scan takes 0 through the
            // post-increment, and the S-scans continue from 1 in the list's order.
            int scanId = 0;
            var splitNode = CreateSplitNode(OrientationType.Horizontal);
            // The S-scans share 80% of the row width evenly and the A-scan keeps 20%. With 4
            // groups each S-scan gets 0.8 / 4 = 0.2, so the five proportions add up to 1.0.
            var sScanProportion = 0.8 / groupIds.Count;

            // The A-scan is rotated by 90 and shows its palette. Setting IsMultiGroup afterwards
            // is needed because CreateDataDescriptor always starts it as false.
            var ascanNode = CreateAScanNode(scanId++, 90, true, false, false, true, true, true, false, true, true, true, 100, true);
            ascanNode.AScanDescriptor.DataDescriptor.IsMultiGroup = true;
            ascanNode.Width.LayoutProportion = 0.2;
            splitNode.ScanChildNodes.Add(ascanNode);

            AddMultipleSscan(groupIds, splitNode, sScanProportion, ref scanId);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiAS",
                Split = splitNode,
            };
        }

        /// <summary>
        /// Creates BS Multi Scan Layout depending of the list of group Id active on the Multi TX/RX.
        /// </summary>
        public static LayoutDisposition CreateMultiABS(IReadOnlyList<uint> sscanGroupIds, IReadOnlyList<uint> bscanGroupIds)
        {
            // Only the S-scan list is checked for null or empty; if it fails, the one-pane empty
            // layout is returned.
            if ((sscanGroupIds == null) || (sscanGroupIds.Count == 0))
            {
                return CreateEmptyLayout();
            }

            int scanId = 0;
            // Ascan
            var ascanNode = CreateAScanNode(scanId++, 90, true, false, false, true, true, true, false, true, true, true, 100, true);
            ascanNode.AScanDescriptor.DataDescriptor.IsMultiGroup = true;

            // Sscan
            var splitNodeS = CreateSplitNode(OrientationType.Horizontal);
            // Every S-scan gets width proportion 1, so the S row is split evenly. The ids continue
            // after the A-scan's 0.
            AddMultipleSscan(sscanGroupIds, splitNodeS, 1, ref scanId);

            // Bscan
            var splitNodeB = CreateSplitNode(OrientationType.Vertical);
            // B-scans are laid out side by side with the scan index axis allowed and an inverted
            // ultrasound ruler. Because vertical is false, AddMultipleBscan shows the scan index
            // rulers only on the last B-scan.
            AddMultipleBscan(bscanGroupIds, splitNodeB, 1, ref scanId, false, true, true);

            // The right-hand column stacks the S row above the B row in a vertical split.
            var rightSplitNode = CreateSplitNode(OrientationType.Vertical);
            rightSplitNode.SplitterChildNodes.Add(splitNodeS);
            rightSplitNode.SplitterChildNodes.Add(splitNodeB);

            // The A-scan is wrapped in its own vertical split, which is given width proportion
            // 0.25 so that it can be weighed against the right column's 1.0 in the horizontal main
            // split.
            var rootNode = CreateSplitNode(OrientationType.Vertical);
            rootNode.ScanChildNodes.Add(ascanNode);
            rootNode.Width.LayoutProportion = 0.25;

            var mainNode = CreateSplitNode(OrientationType.Horizontal);
            mainNode.SplitterChildNodes.Add(rootNode);
            mainNode.SplitterChildNodes.Add(rightSplitNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiABS",
                Split = mainNode,
            };
        }

        /// <summary>
        /// Creates BS Multi Scan Layout depending of the list of group Id active on the Multi TX/RX.
        /// </summary>
        public static LayoutDisposition CreateMultiAB(IReadOnlyList<uint> bscanGroupIds)
        {
            // Same structure as CreateMultiABS without the S row. The A-scan takes id 0 and the
            // B-scans take 1 onwards.
            int scanId = 0;
            // Ascan
            var ascanNode = CreateAScanNode(scanId++, 90, true, false, false, true, true, true, false, true, true, true, 100, true);
            ascanNode.AScanDescriptor.DataDescriptor.IsMultiGroup = true;

            // Bscan
            var splitNode = CreateSplitNode(OrientationType.Vertical);
            // Horizontal B-scans as in CreateMultiABS: only the last one shows the scan index
            // rulers, and each has width proportion 1.
            AddMultipleBscan(bscanGroupIds, splitNode, 1, ref scanId, false, true, true);

            // Bscan
            var rightSplitNode = CreateSplitNode(OrientationType.Vertical);
            // The B split is wrapped once more in a vertical right-hand split, so the main split
            // has the same shape as in CreateMultiABS: a narrow A column and a right column of
            // splits.
            rightSplitNode.SplitterChildNodes.Add(splitNode);

            var rootNode = CreateSplitNode(OrientationType.Vertical);
            rootNode.ScanChildNodes.Add(ascanNode);
            rootNode.Width.LayoutProportion = 0.25;

            var mainNode = CreateSplitNode(OrientationType.Horizontal);
            mainNode.SplitterChildNodes.Add(rootNode);
            mainNode.SplitterChildNodes.Add(rightSplitNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiAB",
                Split = mainNode,
            };
        }

        /// <summary>
        /// Creates BS Multi Scan Layout depending of the list of group Id active on the Multi TX/RX.
        /// </summary>
        public static LayoutDisposition CreateMultiABC(List<Tuple<uint, int>> leftCScanGroupIds, IReadOnlyList<uint> bscanGroupIds, List<Tuple<uint, int>> rightCScanGroupIds)
        {
            // Any null list gives the empty layout. Unlike the other multi builders, the B-scan
            // list may be empty here without that happening.
            if ((leftCScanGroupIds == null) || (bscanGroupIds == null) || (rightCScanGroupIds == null))
            {
                return CreateEmptyLayout();
            }

            // The layout needs at least one C-scan on either side. With only B-scans given, the
            // result is still the empty layout.
            if ((leftCScanGroupIds.Count == 0) && (rightCScanGroupIds.Count == 0))
            {
                return CreateEmptyLayout();
            }

            // Ids are given in build order: left C-scans, then B-scans, then right C-scans, and
            // the A-scan last. With 2 left, 1 B and 1 right, the ids are 0 and 1, then 2, then 3,
            // and the A-scan gets 4.
            int scanId = 0;

            // Left CScan Nodes.
            var leftCScanSplitNode = CreateSplitNode(OrientationType.Horizontal);
            // Left C-scans are vertical and allowed a scan axis. With scanCount fixed at 1, only
            // the first one shows the axis and carries IsMultiLastNode, and a 2-pixel-wide spacer
            // follows every C-scan.
            AddMultipleCscan(leftCScanGroupIds, leftCScanSplitNode, 1, ref scanId, true, true);

            // Bscan Nodes
            var bscanSplitNode = CreateSplitNode(OrientationType.Horizontal);
            // The B-scans show a scan index axis only when no left C-scan column exists. Otherwise
            // the first left C-scan carries that axis.
            bool showScanIndexAxis = leftCScanGroupIds.Count == 0 ;
            // Vertical B-scans are rotated by 270 and get height proportions. Because scanCount is
            // 1 in vertical mode, only the first B-scan can show the scan index rulers.
            AddMultipleBscan(bscanGroupIds, bscanSplitNode, 1, ref scanId, true, showScanIndexAxis, true);

            // Right CScan nodes
            var rightCScanSplitNode = CreateSplitNode(OrientationType.Horizontal);
            // Right C-scans are passed showScanAxis false, so none of them shows the axis or is
            // marked IsMultiLastNode. Each is still followed by a spacer.
            AddMultipleCscan(rightCScanGroupIds, rightCScanSplitNode, 1, ref scanId, true, false);

            // Merge Left & Right CScan Nodes
            var cscanSplitNode = CreateSplitNode(OrientationType.Horizontal);
            // The empty left or right splits built above are left out of the row, so a side with
            // no groups takes no space. The B split is always included.
            if (leftCScanGroupIds.Count > 0)
            {
                cscanSplitNode.SplitterChildNodes.Add(leftCScanSplitNode);
            }

            cscanSplitNode.SplitterChildNodes.Add(bscanSplitNode);

            if (rightCScanGroupIds.Count > 0)
            {
                cscanSplitNode.SplitterChildNodes.Add(rightCScanSplitNode);
            }


            // The A-scan takes the counter's current value without incrementing it, which makes it
            // the highest id. It is unrotated, shows its palette and is marked multi-group.
            var ascanNode = CreateAScanNode(scanId, 0, true, false, false, true, true, true, false, true, true, true, 100, true);
            ascanNode.AScanDescriptor.DataDescriptor.IsMultiGroup = true;

            // The A-scan sits in a top row with height proportion 0.25, above the C/B row, inside
            // a vertical main split.
            var topNode = CreateSplitNode(OrientationType.Horizontal);
            topNode.ScanChildNodes.Add(ascanNode);
            topNode.Height.LayoutProportion = 0.25;

            var mainNode = CreateSplitNode(OrientationType.Vertical);
            mainNode.SplitterChildNodes.Add(topNode);
            mainNode.SplitterChildNodes.Add(cscanSplitNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiABC",
                Split = mainNode,
            };
        }

        /// <summary>
        /// Creates AS Multi Scan Layout depending of the list of group Id active on the Multi TX/RX.
        /// </summary>
        public static LayoutDisposition CreateMultiACS(IReadOnlyList<uint> sscanGroupIds, List<Tuple<uint, int>> cscanGroupIds)
        {
            // A-scan id 0 comes first. The S-scans, if any, then take the next ids, and the
            // C-scans follow.
            int scanId = 0;
            // Ascan
            var ascanNode = CreateAScanNode(scanId++, 90, true, false, false, true, true, true, false, true, true, true, 100, true);
            ascanNode.AScanDescriptor.DataDescriptor.IsMultiGroup = true;

            // Sscan
            LayoutItemDispositionSplit splitSNode = null;
            // The S row is built only for a non-null, non-empty list. A null splitSNode later
            // means the right column holds only the C-scans.
            if ((sscanGroupIds != null) && (sscanGroupIds.Any()))
            {
                splitSNode = CreateSplitNode(OrientationType.Horizontal);
                AddMultipleSscan(sscanGroupIds, splitSNode, 1, ref scanId);
            }

            // Cscan
            var splitCNode = CreateSplitNode(OrientationType.Vertical);
            // These C-scans are horizontal rows with height proportion 1. Only the last shows its
            // scan axis and is marked IsMultiLastNode, and a 2-pixel-high spacer follows every
            // C-scan except the last.
            AddMultipleCscan(cscanGroupIds, splitCNode, 1, ref scanId, false, true);

            // Right-hand column: the optional S row is added first, so it sits above the C-scan
            // stack.
            var cscanSplitNode = CreateSplitNode(OrientationType.Vertical);
            if (splitSNode != null)
            {
                cscanSplitNode.SplitterChildNodes.Add(splitSNode);
            }

            cscanSplitNode.SplitterChildNodes.Add(splitCNode);

            // As in CreateMultiABS, the A-scan sits in its own vertical split with width
            // proportion 0.25, left of the right column in a horizontal main split.
            var rootNode = CreateSplitNode(OrientationType.Vertical);
            rootNode.ScanChildNodes.Add(ascanNode);
            rootNode.Width.LayoutProportion = 0.25;

            var mainNode = CreateSplitNode(OrientationType.Horizontal);
            mainNode.SplitterChildNodes.Add(rootNode);
            mainNode.SplitterChildNodes.Add(cscanSplitNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiACS",
                Split = mainNode,
            };
        }

        /// <summary>
        /// Dispatches on the number of groups. Exactly 2, 3 or 4 give a grid of TFM end views; any
        /// other count gives the empty layout.
        /// </summary>
        public static LayoutDisposition CreateMultiTFMEnd(IReadOnlyList<uint> groupIds)
        {
            switch (groupIds.Count)
            {
                case 2:
                    {
                        return CreateMultiTFMEndWithTwoGroups(groupIds);
                    }

                case 3:
                    {
                        return CreateMultiTFMEndWithThreeGroups(groupIds);
                    }

                case 4:
                    {
                        return CreateMultiTFMEndWithFourGroups(groupIds);
                    }

                default:
                    {
                        return CreateEmptyLayout();
                    }
            }
        }

        /// <summary>
        /// Two TFM end views side by side, with ids 0 and 1.
        /// </summary>
        private static LayoutDisposition CreateMultiTFMEndWithTwoGroups(IReadOnlyList<uint> groupIds)
        {
            // The count is checked again, so a direct call with another list size also gives the
            // empty layout.
            if (groupIds.Count != 2)
            {
                return CreateEmptyLayout();
            }

            int scanId = 0;

            // Each view shows the TFM palette, is unrotated and is tied to its own group because
            // useCurrentGroup is false. The uint group ids are cast to int for the descriptor.
            var tfmEndScan0Node = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, (int)groupIds[0], false);
            var tfmEndScan1Node = CreateTotalFocusingMethodEndScanNode(scanId, true, 0, (int)groupIds[1], false);

            // IsMultiGroup is switched on after creation because CreateDataDescriptor always
            // starts it as false.
            tfmEndScan0Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;
            tfmEndScan1Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;

            var rootNode = CreateSplitNode(OrientationType.Horizontal);
            rootNode.ScanChildNodes.Add(tfmEndScan0Node);
            rootNode.ScanChildNodes.Add(tfmEndScan1Node);

            return new LayoutDisposition
                       {
                           DebugName = "CreateMultiTFMEndWithTwoGroups",
                           Split = rootNode
                       };
        }

        /// <summary>
        /// Three TFM end views with ids 0, 1 and 2. Group 0's view fills the upper row, and groups
        /// 1 and 2 share the lower row.
        /// </summary>
        private static LayoutDisposition CreateMultiTFMEndWithThreeGroups(IReadOnlyList<uint> groupIds)
        {
            if (groupIds.Count != 3)
            {
                return CreateEmptyLayout();
            }

            int scanId = 0;

            var tfmEndScan0Node = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, (int)groupIds[0], false);
            var tfmEndScan1Node = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, (int)groupIds[1], false);
            var tfmEndScan2Node = CreateTotalFocusingMethodEndScanNode(scanId, true, 0, (int)groupIds[2], false);

            tfmEndScan0Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;
            tfmEndScan1Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;
            tfmEndScan2Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;

            // Upper row (single Node).
            var upperRowNode = CreateSplitNode(OrientationType.Horizontal);
            upperRowNode.ScanChildNodes.Add(tfmEndScan0Node);

            // Bottom row (two Nodes).
            var bottomRowNode = CreateSplitNode(OrientationType.Horizontal);
            bottomRowNode.ScanChildNodes.Add(tfmEndScan1Node);
            bottomRowNode.ScanChildNodes.Add(tfmEndScan2Node);


            // The vertical root holds the two rows as splitter children in top-to-bottom order.
            var rootNode = CreateSplitNode(OrientationType.Vertical);
            rootNode.SplitterChildNodes.Add(upperRowNode);
            rootNode.SplitterChildNodes.Add(bottomRowNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiTFMEndWithThreeGroups",
                Split = rootNode
            };
        }

        /// <summary>
        /// Four TFM end views with ids 0 to 3, handed to CreateLayoutWithFourScans in list order:
        /// groups 0 and 1 on top, groups 2 and 3 below, with the top row at the default proportion
        /// of 1.
        /// </summary>
        private static LayoutDisposition CreateMultiTFMEndWithFourGroups(IReadOnlyList<uint> groupIds)
        {
            if (groupIds.Count != 4)
            {
                return CreateEmptyLayout();
            }

            int scanId = 0;

            var tfmEndScan0Node = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, (int)groupIds[0], false);
            var tfmEndScan1Node = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, (int)groupIds[1], false);
            var tfmEndScan2Node = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, (int)groupIds[2], false);
            var tfmEndScan3Node = CreateTotalFocusingMethodEndScanNode(scanId, true, 0, (int)groupIds[3], false);

            tfmEndScan0Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;
            tfmEndScan1Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;
            tfmEndScan2Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;
            tfmEndScan3Node.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;

            return CreateLayoutWithFourScans("CreateMultiTFMEndWithThreeGroups", tfmEndScan0Node, tfmEndScan1Node, tfmEndScan2Node, tfmEndScan3Node);
        }

        /// <summary>
        /// A null or empty list gives the empty layout. Otherwise one end view is placed beside a
        /// vertical stack of TFM top views, one per group.
        /// </summary>
        public static LayoutDisposition CreateMultiTFMTopEnd(IReadOnlyList<uint> groupIds)
        {
            if (groupIds == null || groupIds.Count == 0)
            {
                return CreateEmptyLayout();
            }

            int scanId = 0;
            // The two inner splits are attached to topNode before they are filled. This works
            // because the child lists are changed in place on the same objects, so the nodes added
            // later still end up in the tree.
            var splitNode = CreateSplitNode(OrientationType.Vertical);
            var tfmSplitNode = CreateSplitNode(OrientationType.Horizontal);
            var topNode = CreateSplitNode(OrientationType.Horizontal, splitNode, tfmSplitNode);

            // The shared end view takes id 0. It follows the current group (0 is only a
            // placeholder), yet it is marked multi-group.
            var tfmEndScanNode = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, 0, true);
            tfmEndScanNode.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;

            // The top views take ids 1 onwards in list order. AddMultipleTfmTop shows the scan
            // axis only on the last one.
            AddMultipleTfmTop(groupIds, splitNode, 1, ref scanId);

            tfmSplitNode.ScanChildNodes.Add(tfmEndScanNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiTFMTopEnd",
                Split = topNode
            };
        }

        /// <summary>
        /// Same as CreateMultiTFMTopEnd, but the stacked views on the left are TFM side projections
        /// built by AddMultipleTfmSide.
        /// </summary>
        public static LayoutDisposition CreateMultiTFMSideEnd(IReadOnlyList<uint> groupIds)
        {
            if (groupIds == null || groupIds.Count == 0)
            {
                return CreateEmptyLayout();
            }

            int scanId = 0;
            var splitNode = CreateSplitNode(OrientationType.Vertical);
            var tfmSplitNode = CreateSplitNode(OrientationType.Horizontal);
            var sideNode = CreateSplitNode(OrientationType.Horizontal, splitNode, tfmSplitNode);

            var endScanNode = CreateTotalFocusingMethodEndScanNode(scanId++, true, 0, 0, true);
            endScanNode.TotalFocusingMethodEndScanDescriptor.DataDescriptor.IsMultiGroup = true;

            AddMultipleTfmSide(groupIds, splitNode, 1, ref scanId);

            tfmSplitNode.ScanChildNodes.Add(endScanNode);

            return new LayoutDisposition
            {
                DebugName = "CreateMultiTFMSideEnd",
                Split = sideNode
            };
        }

        /// <summary>
        /// Gets the Layout for Sensitivity calibration.
        /// </summary>
        public static LayoutDisposition SensitivityCalibration
        {
            get
            {
                // Each access of the getter builds a new tree. The A-scan here has no cursors,
                // envelope, TCG curve, current context or zoom, and it shows reference amplitude
                // indicators and gates. The S-scan has no cursors and no zoom.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, false, true, false, false, false, false, false, false, false, true, 100, true);
                LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, true, 1, false, 0, true, false, false, false, false, true);
                // The envelope scan shows reference amplitude indicators against
                // AxisType.VerticalReferenceAmplitude. Together with the readings node it forms
                // the lower row of the two-row vertical root.
                LayoutItemDispositionScan endScanNode = CreateEnvelopeScanNode(2, horizontalAxisType: AxisType.ScanVelocityAmplitude, verticalAxisType: AxisType.VerticalReferenceAmplitude, showReferenceAmplitudeIndicators: true);
                // A readings node with 5 compact readings gets a minimum height of 5 * 55 = 275
                // pixels. The id argument is the reading count; the node id is always
                // DefaultReadingsNodeId.
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(5, true);

                LayoutItemDispositionSplit topNode = CreateSplitNode(OrientationType.Horizontal);
                topNode.ScanChildNodes.Add(ascanNode);
                topNode.ScanChildNodes.Add(sscanNode);

                LayoutItemDispositionSplit middleNode = CreateSplitNode(OrientationType.Horizontal);
                middleNode.ScanChildNodes.Add(endScanNode);
                middleNode.ScanChildNodes.Add(readingsNode);

                LayoutItemDispositionSplit rootSplitNode = CreateSplitNode(OrientationType.Vertical);
                rootSplitNode.SplitterChildNodes.Add(topNode);
                rootSplitNode.SplitterChildNodes.Add(middleNode);

                return new LayoutDisposition { DebugName = "SensitivityCalibration", Split = rootSplitNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Sensitivity 23 angles calibration.
        /// </summary>
        public static LayoutDisposition SensitivityCalibration23Angles
        {
            get
            {
                // The A-scan is rotated by 90 and shows both reference amplitude and position
                // indicators. Its width proportion of 0.3 pairs with the S-scan's 0.7.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 90, false, true, true, true, false, true, false, false, false, true, 100, true);
                ascanNode.Width.LayoutProportion = 0.3;

                // A fixed 3-pixel spacer between the A-scan and the S-scan. All four leaves are
                // scan children of one horizontal split.
                LayoutItemDispositionScan spacerNode = CreateSpacerNode(DefaultSpacerNodeStartId, OrientationType.Horizontal, 3);
                LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, true, 1, false, 0, true, false, false, false, false, true);
                sscanNode.Width.LayoutProportion = 0.7;
                // 5 full-size readings give a minimum height of 5 * 90 = 450 pixels. The width is
                // fixed at 140 pixels by CreateReadingsNode.
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(5, false);

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
                rootNode.ScanChildNodes.Add(ascanNode);
                rootNode.ScanChildNodes.Add(spacerNode);
                rootNode.ScanChildNodes.Add(sscanNode);
                rootNode.ScanChildNodes.Add(readingsNode);

                return new LayoutDisposition { DebugName = "SensitivityCalibration23Angles", Split = rootNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Velocity calibration.
        /// </summary>
        public static LayoutDisposition VelocityCalibration
        {
            get
            {
                // Like SensitivityCalibration23Angles, but without reference amplitude indicators,
                // and the S-scan's ultrasound ruler is hidden by its third argument, false.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 90, false, false, true, true, false, true, false, false, false, true, 100, true);
                ascanNode.Width.LayoutProportion = 0.3;

                LayoutItemDispositionScan spacerNode = CreateSpacerNode(DefaultSpacerNodeStartId, OrientationType.Horizontal, 3);
                LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, false, 1, false, 0, true, false, false, false, false, true);
                sscanNode.Width.LayoutProportion = 0.7;
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(5, false);

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
                rootNode.ScanChildNodes.Add(ascanNode);
                rootNode.ScanChildNodes.Add(spacerNode);
                rootNode.ScanChildNodes.Add(sscanNode);
                rootNode.ScanChildNodes.Add(readingsNode);

                return new LayoutDisposition { DebugName = "VelocityCalibration", Split = rootNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Velocity calibration.
        /// </summary>
        public static LayoutDisposition VelocityCalibrationUt
        {
            get
            {
                // A single-row UT variant: an unrotated A-scan with position indicators beside a
                // readings node with 5 full-size readings, at least 450 pixels high.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, false, false, true, true, false, true, false, false, false, true, 100, true);
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(5, false);

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
                rootNode.ScanChildNodes.Add(ascanNode);
                rootNode.ScanChildNodes.Add(readingsNode);

                return new LayoutDisposition { DebugName = "VelocityCalibrationUt", Split = rootNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Wedge Delay calibration.
        /// </summary>
        public static LayoutDisposition WedgeDelayCalibration
        {
            get
            {
                // The A-scan shows only position indicators and gates; envelope, TCG and zoom are
                // off. The envelope scan uses AxisType.VerticalAmplitude with position indicators
                // rather than reference amplitude.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, false, false, true, false, false, false, false, false, false, true, 100, true);
                LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, true, 1, false, 0, true, false, false, false, false, true);
                LayoutItemDispositionScan endScanNode = CreateEnvelopeScanNode(2, horizontalAxisType: AxisType.ScanVelocityAmplitude, verticalAxisType: AxisType.VerticalAmplitude, showPositionIndicators: true);
                // 4 compact readings give a minimum height of 4 * 55 = 220 pixels.
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(4, true);

                LayoutItemDispositionSplit topNode = CreateSplitNode(OrientationType.Horizontal);
                topNode.ScanChildNodes.Add(ascanNode);
                topNode.ScanChildNodes.Add(sscanNode);

                LayoutItemDispositionSplit middleNode = CreateSplitNode(OrientationType.Horizontal);
                middleNode.ScanChildNodes.Add(endScanNode);
                middleNode.ScanChildNodes.Add(readingsNode);

                LayoutItemDispositionSplit rootSplitNode = CreateSplitNode(OrientationType.Vertical);
                rootSplitNode.SplitterChildNodes.Add(topNode);
                rootSplitNode.SplitterChildNodes.Add(middleNode);

                return new LayoutDisposition { DebugName = "WedgeDelayCalibration", Split = rootSplitNode };
            }
        }

        /// <summary>
        /// Gets the Layout for TCG calibration (analog gain with TCG bnase).
        /// </summary>
        public static LayoutDisposition TcgCalibration
        {
            get
            {
                // The A-scan is rotated by 90, shows reference indicators, the envelope and the
                // TCG curve, has gate indicators off and an amplitude range of 110. The S-scan
                // also turns gate indicators off through its last argument.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 90, false, true, false, true, true, true, false, false, false, false, 110, true);
                ascanNode.Width.LayoutProportion = 0.3;

                LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, true, 1, false, 0, true, false, false, false, false, false);
                sscanNode.Width.LayoutProportion = 0.7;
                // 4 full-size readings give a minimum height of 4 * 90 = 360 pixels. Unlike the
                // velocity layouts, no spacer separates the A-scan from the S-scan.
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(4, false);

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
                rootNode.ScanChildNodes.Add(ascanNode);
                rootNode.ScanChildNodes.Add(sscanNode);
                rootNode.ScanChildNodes.Add(readingsNode);

                return new LayoutDisposition { DebugName = "TcgCalibration", Split = rootNode };
            }
        }

        /// <summary>
        /// Dac Tcg Calibration In Ut Mode.
        /// </summary>
        /// <returns></returns>
        public static LayoutDisposition CreateDacTcgCalibrationUt(bool showReferenceAmplitudeIndicators)
        {
            // The reference amplitude indicators follow the argument, the range is 110 and the
            // gain reference overlay is off. A reading count of 0 leaves the readings node without
            // a minimum height.
            LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, false, showReferenceAmplitudeIndicators, false, true, true, true, false, false, false, true, 110, false);
            LayoutItemDispositionScan readingsNode = CreateReadingsNode(0, false);

            LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
            rootNode.ScanChildNodes.Add(ascanNode);
            rootNode.ScanChildNodes.Add(readingsNode);

            return new LayoutDisposition { DebugName = "CreateDacTcgCalibrationUt", Split = rootNode };
        }

        /// <summary>
        /// DGS Calibration in UT Mode.
        /// </summary>
        public static LayoutDisposition DgsCalibrationUt
        {
            get
            {
                // The last argument is omitted, so showGainReferenceOverlay keeps its default of
                // true. That is the only difference from CreateDacTcgCalibrationUt called with
                // true.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, false, true, false, true, true, true, false, false, false, true, 110);
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(0, false);

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
                rootNode.ScanChildNodes.Add(ascanNode);
                rootNode.ScanChildNodes.Add(readingsNode);

                return new LayoutDisposition { DebugName = "DgsCalibrationUt", Split = rootNode };
            }
        }

        /// <summary>
        /// Gets the Layout for TCG automatic calibration (analog gain with TCG bnase).
        /// </summary>
        public static LayoutDisposition TcgAutomaticCalibration
        {
            get
            {
                // Same tree as SensitivityCalibration, except that the A-scan allows the envelope,
                // shows the TCG curve and current context, and uses range 110. The readings node
                // has 4 compact readings, at least 220 pixels high.
                LayoutItemDispositionScan ascanNode = CreateAScanNode(0, 0, false, true, false, true, true, true, false, false, false, true, 110, true);
                LayoutItemDispositionScan sscanNode = CreateSScanNode(1, 0, true, 1, false, 0, true, false, false, false, false, true);
                LayoutItemDispositionScan endScanNode = CreateEnvelopeScanNode(2, horizontalAxisType: AxisType.ScanVelocityAmplitude, verticalAxisType: AxisType.VerticalReferenceAmplitude, showReferenceAmplitudeIndicators: true);
                LayoutItemDispositionScan readingsNode = CreateReadingsNode(4, true);

                LayoutItemDispositionSplit topNode = CreateSplitNode(OrientationType.Horizontal);
                topNode.ScanChildNodes.Add(ascanNode);
                topNode.ScanChildNodes.Add(sscanNode);

                LayoutItemDispositionSplit middleNode = CreateSplitNode(OrientationType.Horizontal);
                middleNode.ScanChildNodes.Add(endScanNode);
                middleNode.ScanChildNodes.Add(readingsNode);

                LayoutItemDispositionSplit rootSplitNode = CreateSplitNode(OrientationType.Vertical);
                rootSplitNode.SplitterChildNodes.Add(topNode);
                rootSplitNode.SplitterChildNodes.Add(middleNode);

                return new LayoutDisposition { DebugName = "TcgAutomaticCalibration", Split = rootSplitNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Scan Plan specimen weld display.
        /// </summary>
        public static LayoutDisposition ScanPlanSpecimenWeld
        {
            get
            {
                // A scan plan with no probe/wedge, TOFD or formation drawing. The three ScanPlan
                // properties differ only in these three flags.
                LayoutItemDispositionScan scanPlanNode = CreateScanPlanNode(0, false, false, false);

                return new LayoutDisposition { DebugName = "ScanPlanSpecimenWeld", Scan = scanPlanNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Scan Plan probe / Wedge display.
        /// </summary>
        public static LayoutDisposition ScanPlanProbeWedge
        {
            get
            {
                // The scan plan turns on probe/wedge and TOFD drawing, with formations off.
                LayoutItemDispositionScan scanPlanNode = CreateScanPlanNode(0, true, true, false);

                return new LayoutDisposition { DebugName = "ScanPlanProbeWedge", Scan = scanPlanNode };
            }
        }

        /// <summary>
        /// Gets the Layout for Scan Plan Focal Law display.
        /// </summary>
        public static LayoutDisposition ScanPlanFocalLaw
        {
            get
            {
                // The scan plan turns on all three drawing flags.
                LayoutItemDispositionScan scanPlanNode = CreateScanPlanNode(0, true, true, true);

                return new LayoutDisposition { DebugName = "ScanPlanFocalLaw", Scan = scanPlanNode };
            }
        }

        /// <summary>
        /// Creates the Layout for Total Focusing Method ( view from end).
        /// </summary>
        public static LayoutDisposition TotalFocusingMethodEnd
        {
            get
            {
                // A single TFM end view that shows its palette and follows the current group.
                LayoutItemDispositionScan tfmEndNode = CreateTotalFocusingMethodEndScanNode(0, true);

                return new LayoutDisposition { DebugName = "TotalFocusingMethodEnd", Scan = tfmEndNode };
            }
        }

        /// <summary>
        /// Creates the Layout for Total Focusing Method ( view from side).
        /// </summary>
        public static LayoutDisposition TotalFocusingMethodSide
        {
            get
            {
                // A single TFM side projection that shows its palette and its scan axis.
                LayoutItemDispositionScan tfmSideNode = CreateTotalFocusingMethodSideScanNode(0, true);

                return new LayoutDisposition { DebugName = "TotalFocusingMethodSide", Scan = tfmSideNode };
            }
        }

        /// <summary>
        /// Creates the Layout for Total Focusing Method ( view from top )
        /// </summary>
        public static LayoutDisposition TotalFocusingMethodTop
        {
            get
            {
                // A single TFM top projection that shows its palette and its scan axis.
                LayoutItemDispositionScan tfmTopNode = CreateTotalFocusingMethodTopScanNode(0, true);

                return new LayoutDisposition { DebugName = "TotalFocusingMethodTop", Scan = tfmTopNode };
            }
        }

        /// <summary>
        /// Creates the Layout for Total Focusing Method Side + End views
        /// </summary>
        public static LayoutDisposition TotalFocusingMethodSideEnd
        {
            get
            {
                // The side view, with no palette, takes 30% of the width and the end view, with
                // the palette, takes 70% in a horizontal split.
                LayoutItemDispositionScan tfmSideNode = CreateTotalFocusingMethodSideScanNode(0, false, 0);
                tfmSideNode.Width.LayoutProportion = 0.3;

                LayoutItemDispositionScan tfmEndNode = CreateTotalFocusingMethodEndScanNode(1, true);
                tfmEndNode.Width.LayoutProportion = 0.7;

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
                rootNode.ScanChildNodes.Add(tfmSideNode);
                rootNode.ScanChildNodes.Add(tfmEndNode);

                return new LayoutDisposition { DebugName = "TotalFocusingMethodSideEnd", Split = rootNode };
            }
        }

        /// <summary>
        /// Creates the Layout for Total Focusing Method Top + End views
        /// </summary>
        public static LayoutDisposition TotalFocusingMethodTopEnd
        {
            get
            {
                // Stacked vertically: the top projection gets height proportion 0.3 and the end
                // view 0.7.
                LayoutItemDispositionScan tfmTopNode = CreateTotalFocusingMethodTopScanNode(0, false, 0);
                tfmTopNode.Height.LayoutProportion = 0.3;

                LayoutItemDispositionScan tfmEndNode = CreateTotalFocusingMethodEndScanNode(1, true);
                tfmEndNode.Height.LayoutProportion = 0.7;

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Vertical);
                rootNode.ScanChildNodes.Add(tfmTopNode);
                rootNode.ScanChildNodes.Add(tfmEndNode);

                return new LayoutDisposition { DebugName = "TotalFocusingMethodTopEnd", Split = rootNode };
            }
        }

        /// <summary>
        /// Create TFM (A-scan) + End
        /// </summary>
        public static LayoutDisposition CreateTfmAEnd()
        {
            // The TFM A-scan is rotated by 90. The end view passes width proportion 2.0 against
            // the A-scan's 1 and turns on useLegacyPipeline.
            LayoutItemDispositionScan tfmAscanNode = CreateTfmAScanNode(0, 90, 0, true);
            LayoutItemDispositionScan tfmEndNode = CreateTotalFocusingMethodEndScanNode(1, true, 0, 0, true, 2.0, true);
            LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Horizontal);
            rootNode.ScanChildNodes.Add(tfmAscanNode);
            rootNode.ScanChildNodes.Add(tfmEndNode);

            return new LayoutDisposition { DebugName = "CreateTfmAEnd", Split = rootNode };
        }

        /// <summary>
        /// Creates the Layout for Total Focusing Method Top Side + End views
        /// </summary>
        public static LayoutDisposition TotalFocusingMethodTopSideEnd
        {
            get
            {
                // A 2x2 grid: an empty custom placeholder top-left, the top projection top-right,
                // the side projection bottom-left and the end view bottom-right. Columns are split
                // 0.3/0.7 within each row, and the rows are split 0.3/0.7 in height.
                LayoutItemDispositionScan emptyNode = CreateCustomScanNode(0, "TotalFocusingMethodTopSideEnd_EmptyNode");
                emptyNode.Width.LayoutProportion = 0.3;

                LayoutItemDispositionScan tfmTopNode = CreateTotalFocusingMethodTopScanNode(1, false);
                tfmTopNode.Width.LayoutProportion = 0.7;

                LayoutItemDispositionSplit topNode = CreateSplitNode(OrientationType.Horizontal);
                topNode.Height.LayoutProportion = 0.3;
                topNode.ScanChildNodes.Add(emptyNode);
                topNode.ScanChildNodes.Add(tfmTopNode);

                LayoutItemDispositionScan tfmSideNode = CreateTotalFocusingMethodSideScanNode(2, false);
                tfmSideNode.Width.LayoutProportion = 0.3;

                LayoutItemDispositionScan tfmEnd = CreateTotalFocusingMethodEndScanNode(3, true);
                tfmEnd.Width.LayoutProportion = 0.7;

                LayoutItemDispositionSplit bottomNode = CreateSplitNode(OrientationType.Horizontal);
                bottomNode.Height.LayoutProportion = 0.7;
                bottomNode.ScanChildNodes.Add(tfmSideNode);
                bottomNode.ScanChildNodes.Add(tfmEnd);

                LayoutItemDispositionSplit rootNode = CreateSplitNode(OrientationType.Vertical);
                rootNode.SplitterChildNodes.Add(topNode);
                rootNode.SplitterChildNodes.Add(bottomNode);

                return new LayoutDisposition { DebugName = "TotalFocusingMethodTopSideEnd", Split = rootNode };
            }
        }

        /// <summary>
        /// Creates the a-Scan disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateAScanNode(int scanId,
                                                                 double rotationAngle = 0,
                                                                 bool createCursors = true,
                                                                 bool showReferenceAmplitudeIndicators = false,
                                                                 bool showPositionIndicators = false,
                                                                 bool allowEnvelope = true,
                                                                 bool showTimeCorrectedGainCurve = false,
                                                                 bool showCurrentContext = true,
                                                                 bool projected = false,
                                                                 bool showPalette = false,
                                                                 bool showAxisZoom = true,
                                                                 bool showGateIndicators = true,
                                                                 double amplitudeAxisRange = 100,
                                                                 bool showGainReferenceOverlay = true)
        {
            // The two axes are VerticalAmplitude and VerticalReferenceAmplitude. Both get cursors,
            // zoom and gate indicators from the arguments, are not inverted and always show
            // rulers. The data descriptor always follows the current group; the multi builders
            // change it afterwards.
            LayoutItemDispositionScan aScanNode = CreateScanNode();

            aScanNode.AScanDescriptor = new LayoutAScanDescriptor
            {
                ScanID = scanId,
                Name = "AScanNode",
                AllowEnvelope = allowEnvelope,
                ShowReferenceAmplitudeIndicators = showReferenceAmplitudeIndicators,
                ShowPositionIndicators = showPositionIndicators,
                ShowTimeCorrectedGainCurve = showTimeCorrectedGainCurve,
                ShowCurrentContext = showCurrentContext,
                GraphicConfig = new LayoutScanGraphicConfiguration
                {
                    RotationAngle = rotationAngle,
                    AxesConfiguration = new List<LayoutAxisConfiguration>
                                                {
                                                    CreateAxisConfiguration(AxisType.VerticalAmplitude, OrientationType.Vertical, createCursors, false, showAxisZoom, true, showGateIndicators),
                                                    CreateAxisConfiguration(AxisType.VerticalReferenceAmplitude, OrientationType.Horizontal, createCursors, false, showAxisZoom, true, showGateIndicators)
                                                }
                },
                DataDescriptor = CreateDataDescriptor(0, true),
                Projected = projected,
                ShowPalette = showPalette,
                AmplitudeAxisRange = amplitudeAxisRange,
                ShowGainReferenceOverlay = showGainReferenceOverlay,
            };

            return aScanNode;
        }

        /// <summary>
        /// Creates the End-Scan disposition node.
        /// </summary>
        public static LayoutItemDispositionScan CreateEndScanNode(int scanId,
                                                                   double heightProportion,
                                                                   bool showPalette)
        {
            // heightProportion is set while width stays 1. The X coordinate axis is the only
            // inverted one, while cursors are created on all three axes through the defaults. The
            // palette is always PaletteType.Colors.
            LayoutItemDispositionScan cScanNode = CreateScanNode(heightProportion: heightProportion);

            cScanNode.EndScanDescriptor = new LayoutEndScanDescriptor
            {
                ScanId = scanId,
                Name = "EndScanNode",
                ShowPalette = showPalette,
                PaletteType = PaletteType.Colors,
                GraphicConfiguration =
                    new LayoutScanGraphicConfiguration
                    {
                        AxesConfiguration = new List<LayoutAxisConfiguration>
                        {
                            CreateAxisConfiguration(AxisType.XCoordinate, OrientationType.Horizontal, true, true),
                            CreateAxisConfiguration(AxisType.ScanDepth, OrientationType.Vertical),
                            CreateAxisConfiguration(AxisType.YCoordinate, OrientationType.Vertical)
                        }
                    },
                DataDescriptor = CreateDataDescriptor(0, true)
            };

            return cScanNode;
        }

        /// <summary>
        /// Creates the R-Scan disposition node.
        /// </summary>
        public static LayoutItemDispositionScan CreateRScanNode(int scanId)
        {
            // An R-scan is only a CustomScan leaf named "RScanNode"; it has no descriptor of its
            // own.
            return CreateCustomScanNode(scanId, "RScanNode", ScanType.CustomScan);
        }

        /// <summary>
        /// Creates the c-Scan disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateCScanNode(int scanId,
                                                                 bool showPalette,
                                                                 PaletteType paletteType,
                                                                 int groupId,
                                                                 bool useCurrentGroup,
                                                                 int dataSourceId,
                                                                 bool showHorizontalAxis = true,
                                                                 double rotationAngle = 0.0,
                                                                 bool isVertical =false,
                                                                 double widthProportion = 1.0)
        {
            // widthProportion sizes the leaf, but AddMultipleCscan later overwrites either width
            // or height.
            LayoutItemDispositionScan cScanNode = CreateScanNode(widthProportion);
            // The probe index axis, oriented vertically, has its ruler and zoom visibility driven
            // together by showHorizontalAxis. The multi-group helpers use this to hide the axis on
            // all but one C-scan.
            LayoutAxisConfiguration horAxis = CreateAxisConfiguration(AxisType.ProbeIndex, OrientationType.Vertical);
            horAxis.ShowRuler = showHorizontalAxis;
            horAxis.Zoom.Show = showHorizontalAxis;

            // The scan index axis always shows its ruler and zoom, whatever the arguments.
            LayoutAxisConfiguration verAxis = CreateAxisConfiguration(AxisType.ScanIndex, OrientationType.Horizontal);
            verAxis.ShowRuler = true;
            verAxis.Zoom.Show = true;

            // The column index and scan velocity amplitude axes are created without cursors,
            // inversion or zoom. groupId and useCurrentGroup go straight into the data descriptor.
            cScanNode.CScanDescriptor = new LayoutCScanDescriptor
                                            {
                                                ScanID = scanId,
                                                Name = "CScanNode",
                                                ShowPalette = showPalette,
                                                PaletteType = paletteType,
                                                DataSourceId = dataSourceId,
                                                IsVertical = isVertical,
                GraphicConfig =
                                                    new LayoutScanGraphicConfiguration
                                                        {
                                                            AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                     {
                                                                                         horAxis,
                                                                                         verAxis,
                                                                                         CreateAxisConfiguration(AxisType.ColumnIndex, OrientationType.Horizontal, false, false, false),
                                                                                         CreateAxisConfiguration(AxisType.ScanVelocityAmplitude, OrientationType.Horizontal, false, false, false)
                                                                                     },
                                                            RotationAngle = rotationAngle,
                                                        },
                                                DataDescriptor = CreateDataDescriptor(groupId, useCurrentGroup)
                                            };
            return cScanNode;
        }

        /// <summary>
        /// Creates the envelope c-Scan disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateEnvelopeScanNode(int scanId,
                                                                        AxisType horizontalAxisType = AxisType.ScanVelocityAmplitude,
                                                                        AxisType verticalAxisType = AxisType.VerticalReferenceAmplitude,
                                                                        bool showReferenceAmplitudeIndicators = false,
                                                                        bool showPositionIndicators = false,
                                                                        bool showAxisZoom = false)
        {
            // The data descriptor is made with its own defaults instead of through
            // CreateDataDescriptor, so none of the int.MaxValue ids or the LinScan type are set
            // here. All three axes have no cursors and are not inverted.
            LayoutItemDispositionScan eScanNode = CreateScanNode();

            eScanNode.EnvelopeScanDescriptor = new LayoutEnvelopeScanDescriptor
                                                   {
                                                    ScanId = scanId,
                                                    Name = "EnvelopeScanNode",
                                                    ShowReferenceAmplitudeIndicators = showReferenceAmplitudeIndicators,
                                                    ShowPositionIndicators = showPositionIndicators,
                                                    GraphicConfig =
                                                         new LayoutScanGraphicConfiguration
                                                              {
                                                                  AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                     {
                                                                                         CreateAxisConfiguration(horizontalAxisType, OrientationType.Vertical, false, false, showAxisZoom),
                                                                                         CreateAxisConfiguration(AxisType.ColumnIndex, OrientationType.Vertical, false, false, showAxisZoom),
                                                                                         CreateAxisConfiguration(verticalAxisType, OrientationType.Horizontal, false, false, showAxisZoom),
                                                                                     },
                                                              },
                                                    DataDescriptor = new LayoutScanDataDescriptor()
                                                };

            return eScanNode;
        }

        /// <summary>
        /// Creates the S-Scan disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateSScanNode(int scanId,
                                                                 double rotationAngle = 0.0,
                                                                 bool showUltrasoundAxisRuler = true,
                                                                 double widthProportion = 1,
                                                                 bool showPalette = false,
                                                                 int groupId = 0,
                                                                 bool useCurrentGroup = true,
                                                                 bool createCursors = true,
                                                                 bool showZoomOnUltrasoundAxis = true,
                                                                 bool showZoomOnIndexAxis = true,
                                                                 bool showZoomOnScanAxis = true,
                                                                 bool showGateIndicators = true)
        {
            // widthProportion is applied here, and AddMultipleSscan overwrites it afterwards with
            // the row share.
            LayoutItemDispositionScan sScanNode = CreateScanNode(widthProportion);
            // The ultrasound axis is created inverted with showRuler true. The next line then
            // replaces the ruler setting with showUltrasoundAxisRuler, so zoom and the ruler are
            // controlled separately.
            LayoutAxisConfiguration ultraSoundRuler = CreateAxisConfiguration(AxisType.VerticalAmplitude, OrientationType.Horizontal, createCursors, true, showZoomOnUltrasoundAxis, true, showGateIndicators);
            ultraSoundRuler.ShowRuler = showUltrasoundAxisRuler;
            sScanNode.SScanDescriptor = new LayoutSScanDescriptor
                                            {
                                                ScanID = scanId,
                                                Name = "SScanNode",
                                                ShowPalette = showPalette,
                                                PaletteType = PaletteType.Colors,
                                                GraphicConfig =
                                                    new LayoutScanGraphicConfiguration
                                                        {
                                                            AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                     {
                                                                                         ultraSoundRuler,
                                                                                         CreateAxisConfiguration(AxisType.ScanDepth, OrientationType.Vertical, createCursors, false, showZoomOnIndexAxis, true, showGateIndicators),
                                                                                         CreateAxisConfiguration(AxisType.YCoordinate, OrientationType.Vertical, createCursors, false, showZoomOnScanAxis, true, showGateIndicators)
                                                                                     },
                                                            RotationAngle = rotationAngle
                                                        },
                                                DataDescriptor = CreateDataDescriptor(groupId, useCurrentGroup),
                                            };

            return sScanNode;
        }

        /// <summary>
        /// Creates the B-Scan disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateBScanNode(int scanId,
                                                                 bool showUltrasoundAxisRuler = true,
                                                                 bool invertUltrasoundRulerDirection = true,
                                                                 bool showZoomOnUltrasoundAxis = true,
                                                                 bool showScanIndexAxisRuler = true,
                                                                 double widthProportion = 1,
                                                                 bool showPalette = true,
                                                                 double rotationAngle = 0)
        {
            // The data descriptor is always group 0 following the current group. AddMultipleBscan
            // later sets the group, turns off UseCurrentGroup and marks it multi-group.
            LayoutItemDispositionScan bScanNode = CreateScanNode(widthProportion);
            // Cursors are always created on the ultrasound axis. Its inversion and zoom come from
            // the arguments, and its ruler visibility is set on the next line.
            LayoutAxisConfiguration ultraSoundAxis = CreateAxisConfiguration(AxisType.VerticalAmplitude, OrientationType.Horizontal, true, invertUltrasoundRulerDirection, showZoomOnUltrasoundAxis);
            ultraSoundAxis.ShowRuler = showUltrasoundAxisRuler;
            bScanNode.BScanDescriptor = new LayoutBScanDescriptor
                                            {
                                                ScanID = scanId,
                                                Name = "BScanNode",
                                                ShowPalette = showPalette,
                                                PaletteType = PaletteType.Colors,
                                                GraphicConfig =
                                                    new LayoutScanGraphicConfiguration
                                                        {
                                                            AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                     {
                                                                                         ultraSoundAxis, // Y - Axis 
                                                                                         CreateAxisConfiguration(AxisType.ProbeIndex, OrientationType.Vertical, true, false, showScanIndexAxisRuler, showScanIndexAxisRuler), // X - Axis
                                                                                         CreateAxisConfiguration(AxisType.ScanIndex, OrientationType.Vertical, true, false, showScanIndexAxisRuler, showScanIndexAxisRuler) // secondary Y -Axis
                                                                                     },
                                                            RotationAngle = rotationAngle
                                                        },
                                                DataDescriptor = CreateDataDescriptor(0, true),
                                            };
            return bScanNode;
        }

        /// <summary>
        /// Creates the ScanPlanNode disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateScanPlanNode(int scanId,
                                                                    bool displayProbesAndWedges,
                                                                    bool displayTimeOfFlightDiffractionVisualization,
                                                                    bool displayFormationsVisualizations)
        {
            // The three axes have no cursors, and only the Zplan axis is inverted. No data
            // descriptor is set on this node.
            LayoutItemDispositionScan scanPlanNode = CreateScanNode();

            scanPlanNode.ScanPlanDescriptor = new LayoutScanPlanDescriptor
                                                   {
                                                    ScanID = scanId,
                                                    Name = "ScanPlanNode",
                                                    GraphicConfiguration =
                                                        new LayoutScanGraphicConfiguration
                                                             {
                                                                 AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                         {
                                                                                             CreateAxisConfiguration(AxisType.Zplan, OrientationType.Horizontal, false, true),
                                                                                             CreateAxisConfiguration(AxisType.Xplan, OrientationType.Vertical, false),
                                                                                             CreateAxisConfiguration(AxisType.Yplan, OrientationType.Vertical, false)
                                                                                         }
                                                             },
                                                        DisplayProbesAndWedges = displayProbesAndWedges,
                                                        DisplayTimeOfFlightDiffractionVisualization = displayTimeOfFlightDiffractionVisualization,
                                                        DisplayFormationsVisualizations = displayFormationsVisualizations
                                                   };

            return scanPlanNode;
        }

        /// <summary>
        /// Creates the TFMAscan disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateTfmAScanNode(int scanId, double rotationAngle = 0, int groupId = 0, bool useCurrentGroup = true)
        {
            // The descriptor name is kept exactly as written. Both axes take every
            // CreateAxisConfiguration default: cursors, zoom, rulers and gate indicators.
            LayoutItemDispositionScan tfmAScanNode = CreateScanNode();

            tfmAScanNode.TFMAscanDescriptor = new LayoutTFMAscanDescriptor
                                                   {
                                                    ScanID = scanId,
                                                    Name = "TFMAScaNNode",
                                                    GraphicConfig = new LayoutScanGraphicConfiguration
                                                                        {
                                                                            AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                     {
                                                                                         CreateAxisConfiguration(AxisType.VerticalAmplitude, OrientationType.Vertical),
                                                                                         CreateAxisConfiguration(AxisType.VerticalReferenceAmplitude, OrientationType.Horizontal)
                                                                                     },
                                                                            RotationAngle = rotationAngle
                                                                        },
                                                    DataDescriptor = CreateDataDescriptor(groupId, useCurrentGroup),
                                                };

            return tfmAScanNode;
        }

        /// <summary>
        /// Creates the TotalFocusingMethodEnd disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateTotalFocusingMethodEndScanNode(int scanId,
                                                                                      bool showPalette,
                                                                                      double rotationAngle = 0,
                                                                                      int groupId = 0,
                                                                                      bool useCurrentGroup = true,
                                                                                      double widthProportion = 1,
                                                                                      bool useLegacyPipeline = false)
        {
            // widthProportion is the only size set. The scan depth axis uses the defaults, and the
            // X coordinate axis is inverted with everything else on. useLegacyPipeline is passed
            // through unchanged.
            LayoutItemDispositionScan tfmEndNode = CreateScanNode(widthProportion);
            tfmEndNode.TotalFocusingMethodEndScanDescriptor = new LayoutTotalFocusingMethodEndScanDescriptor
                                                                   {
                                                                    ScanID = scanId,
                                                                    Name = "TFMEndScanNode",
                                                                    ShowPalette = showPalette,
                                                                    PaletteType = PaletteType.TotalFocusingMethod,
                                                                    GraphicConfig =
                                                                        new LayoutScanGraphicConfiguration
                                                                             {
                                                                                 AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                         {
                                                                                             CreateAxisConfiguration(AxisType.ScanDepth, OrientationType.Vertical), // X - Axis
                                                                                             CreateAxisConfiguration(AxisType.XCoordinate, OrientationType.Horizontal, true, true, true, true, true), // Y - Axis (TC)
                                                                                         },
                                                                                 RotationAngle = rotationAngle
                                                                             },
                                                                    DataDescriptor = CreateDataDescriptor(groupId, useCurrentGroup),
                                                                       UseLegacyPipeline = useLegacyPipeline,
                                                                   };

            return tfmEndNode;
        }

        /// <summary>
        /// Top and side projections share LayoutTotalFocusingMethodScrollingScanDescriptor and
        /// differ in ProjectionType, name and second axis. This one pairs the probe index axis with
        /// an inverted scan depth axis, and rotation is always 0.
        /// </summary>
        static private LayoutItemDispositionScan CreateTotalFocusingMethodTopScanNode(int scanId,
                                                                                      bool showPalette,
                                                                                      int groupId = 0,
                                                                                      bool useCurrentGroup = true,
                                                                                      bool showScanAxis = true)
        {
            LayoutItemDispositionScan tfmScrollingScanNode = CreateScanNode();

            // The probe index axis's ruler and zoom both follow showScanAxis. AddMultipleTfmTop
            // turns it on only for the last stacked view.
            LayoutAxisConfiguration scanAxis = CreateAxisConfiguration(AxisType.ProbeIndex, OrientationType.Vertical);
            scanAxis.ShowRuler = showScanAxis;
            scanAxis.Zoom.Show = showScanAxis;

            tfmScrollingScanNode.TotalFocusingMethodScrollingScanDescriptor = new LayoutTotalFocusingMethodScrollingScanDescriptor
            {
                ScanID = scanId,
                Name = "TFMTopScanNode",
                ProjectionType = TotalFocusingMethodProjectionType.Top,
                ShowPalette = showPalette,
                PaletteType = PaletteType.TotalFocusingMethod,
                GraphicConfig =
                                                                        new LayoutScanGraphicConfiguration
                                                                        {
                                                                            AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                         {
                                                                                             scanAxis, // X - Axis
                                                                                             CreateAxisConfiguration(AxisType.ScanDepth, OrientationType.Horizontal, true, true, true, true, true), // Y - Axis (TC)
                                                                                         },
                                                                            RotationAngle = 0.0
                                                                        },
                DataDescriptor = CreateDataDescriptor(groupId, useCurrentGroup),
            };

            return tfmScrollingScanNode;
        }

        /// <summary>
        /// Like the top projection, but with ProjectionType.Side and an inverted VerticalAmplitude
        /// axis in place of scan depth.
        /// </summary>
        static private LayoutItemDispositionScan CreateTotalFocusingMethodSideScanNode(int scanId,
                                                                                       bool showPalette,
                                                                                       int groupId = 0,
                                                                                       bool useCurrentGroup = true,
                                                                                       bool showScanAxis = true)
        {
            LayoutItemDispositionScan tfmScrollingScanNode = CreateScanNode();

            LayoutAxisConfiguration scanAxis = CreateAxisConfiguration(AxisType.ProbeIndex, OrientationType.Vertical);
            scanAxis.ShowRuler = showScanAxis;
            scanAxis.Zoom.Show = showScanAxis;

            tfmScrollingScanNode.TotalFocusingMethodScrollingScanDescriptor = new LayoutTotalFocusingMethodScrollingScanDescriptor
            {
                ScanID = scanId,
                Name = "TFMSideScanNode",
                ProjectionType = TotalFocusingMethodProjectionType.Side,
                ShowPalette = showPalette,
                PaletteType = PaletteType.TotalFocusingMethod,
                GraphicConfig =
                                                                        new LayoutScanGraphicConfiguration
                                                                        {
                                                                            AxesConfiguration = new List<LayoutAxisConfiguration>
                                                                                         {
                                                                                             scanAxis, // X - Axis
                                                                                             CreateAxisConfiguration(AxisType.VerticalAmplitude, OrientationType.Horizontal, true, true, true, true, true), // Y - Axis
                                                                                         },
                                                                            RotationAngle = 0.0
                                                                        },
                DataDescriptor = CreateDataDescriptor(groupId, useCurrentGroup),
            };

            return tfmScrollingScanNode;
        }

        /// <summary>
        /// Creates Readings disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateReadingsNode(int nbReadings = 0, bool useSmallReadingSize = false)
        {
            // ScanType.DataTable turns on ShowReadings, and the width is fixed at 140 pixels
            // through equal minimum and maximum values. Every readings node shares
            // DefaultReadingsNodeId.
            var readingsNode = CreateCustomScanNode(DefaultReadingsNodeId, "ReadingsNode", ScanType.DataTable, minWidth: 140, maxWidth: 140);
            // A count of 0 or less leaves the minimum height as CreateScanNode set it. Otherwise
            // each reading reserves 55 pixels in compact mode or 90 in full mode, so 4 compact
            // readings give 220.
            if (nbReadings > 0)
            {
                readingsNode.Height.MinimumPixels = nbReadings * (useSmallReadingSize ? 55 : 90);
            }

            return readingsNode;
        }

        /// <summary>
        /// Create indication table node.
        /// </summary>
        static private LayoutItemDispositionScan CreateIndicationTableNode()
        {
            // A CustomScan leaf with ShowReadings false, fixed at 120 pixels high through equal
            // minimum and maximum values, with the shared DefaultIndicationTableNodeId.
            var node = CreateCustomScanNode(DefaultIndicationTableNodeId, "IndicationTableNode", minHeight: 120, maxHeight: 120);
            return node;
        }

        /// <summary>
        /// Creates Spacer disposition node.
        /// </summary>
        static private LayoutItemDispositionScan CreateSpacerNode(int nodeId, OrientationType orientation, int size)
        {
            // The name encodes the id, orientation and size, for example
            // "SpacerNode1100_Horizontal_3px".
            LayoutItemDispositionScan spacerNode = CreateCustomScanNode(nodeId, $"SpacerNode{nodeId}_{orientation}_{size}px");

            // A horizontal spacer fixes its width and a vertical one its height, by setting equal
            // minimum and maximum pixels. Any other orientation value throws
            // NotSupportedException.
            switch (orientation)
            {
                case OrientationType.Horizontal:
                    {
                        spacerNode.Width.MinimumPixels = size;
                        spacerNode.Width.MaximumPixels = size;
                        break;
                    }

                case OrientationType.Vertical:
                    {
                        spacerNode.Height.MinimumPixels = size;
                        spacerNode.Height.MaximumPixels = size;
                        break;
                    }

                default:
                    {
                        throw new NotSupportedException($"Invalid or unsupported orientation '{orientation}'.");
                    }
            }

            return spacerNode;
        }

        /// <summary>
        /// Creates the spliter node.
        /// </summary>
        /// <returns>Spliter node</returns>
        static private LayoutItemDispositionSplit CreateSplitNode(OrientationType orientation)
        {
            // Both proportions start at 1.0, and both child lists are created empty, so callers
            // can Add to them straight away. Callers set Width or Height afterwards when they need
            // a different share.
            return new LayoutItemDispositionSplit
            {
                Orientation = orientation,
                Width = new LayoutItemDimension
                {
                    LayoutProportion = 1.0
                },
                Height = new LayoutItemDimension
                {
                    LayoutProportion = 1.0
                },
                SplitterChildNodes = new List<LayoutItemDispositionSplit>(),
                ScanChildNodes = new List<LayoutItemDispositionScan>()
            };
        }

        /// <summary>
        /// Creates the spliter node.
        /// </summary>
        static private LayoutItemDispositionSplit CreateSplitNode(OrientationType orientation, LayoutItemDispositionSplit split1, LayoutItemDispositionSplit split2)
        {
            // Adds the two splits as splitter children in argument order. The multi TFM builders
            // pass the stacked projections first and the end view split second.
            LayoutItemDispositionSplit splitNode = CreateSplitNode(orientation);
            splitNode.SplitterChildNodes.Add(split1);
            splitNode.SplitterChildNodes.Add(split2);
            return splitNode;
        }

        /// <summary>
        /// Creates the scan node.
        /// </summary>
        static private LayoutItemDispositionScan CreateScanNode(double widthProportion = 1,
                                                         int minWidth = 0, int maxWidth = 0,
                                                         double heightProportion = 1,
                                                         int minHeight = 0, int maxHeight = 0)
        {
            // Each dimension holds a proportion plus minimum and maximum pixels. These stay 0
            // unless a caller supplies values, as the readings, indication table and spacer nodes
            // do through CreateCustomScanNode.
            var scanNode = new LayoutItemDispositionScan
            {
                Width = new LayoutItemDimension
                {
                    LayoutProportion = widthProportion,
                    MinimumPixels = minWidth,
                    MaximumPixels = maxWidth
                },
                Height = new LayoutItemDimension
                {
                    LayoutProportion = heightProportion,
                    MinimumPixels = minHeight,
                    MaximumPixels = maxHeight
                }
            };

            return scanNode;
        }

        /// <summary>
        /// Every custom pane (empty, R-scan, readings, indication table, spacer) comes through
        /// here. ShowReadings is true only for ScanType.DataTable.
        /// </summary>
        static private LayoutItemDispositionScan CreateCustomScanNode(int scanId, string scanName, ScanType scanType = ScanType.CustomScan,
                                                               double widthProportion = 1, int minWidth = 0, int maxWidth = 0,
                                                               double heightProportion = 1, int minHeight = 0, int maxHeight = 0)
        {
            var customScanNode = CreateScanNode(widthProportion, minWidth, maxWidth, heightProportion, minHeight, maxHeight);

            customScanNode.CustomScanDescriptor = new LayoutCustomScanDescriptor
            {
                ShowReadings = scanType == ScanType.DataTable,
                ScanID = scanId,
                Name = scanName
            };

            return customScanNode;
        }

        /// <summary>
        /// Patch, context and gate ids are all set to int.MaxValue, and the type is
        /// DataType.LinScan. IsMultiGroup always starts false, so every multi-group caller must set
        /// it afterwards.
        /// </summary>
        static private LayoutScanDataDescriptor CreateDataDescriptor(int groupId, bool useCurrentGroup)
        {
            return new LayoutScanDataDescriptor
                       {
                           PatchId = int.MaxValue,
                           GroupId = groupId,
                           ContextId = int.MaxValue,
                           GateId = int.MaxValue,
                           DataType = DataType.LinScan,
                           UseCurrentGroup = useCurrentGroup,
                           IsMultiGroup = false
                       };
        }

        /// <summary>
        /// Shared axis builder for every scan factory. Zoom is always enabled at ratio 100 with
        /// start 0, and only its visibility follows showZoom.
        /// </summary>
        static private LayoutAxisConfiguration CreateAxisConfiguration(AxisType axisType,
                                                                       OrientationType orientation,
                                                                       bool createCursors = true,
                                                                       bool invertDirection = false,
                                                                       bool showZoom = true,
                                                                       bool showRuler = true,
                                                                       bool showGateIndicators = true)
        {
            List<LayoutItemCursor> cursors = new List<LayoutItemCursor>();
            // With createCursors set, an Index cursor and then a Selection cursor are added, both
            // visible. Otherwise the axis gets an empty list, not null.
            if (createCursors)
             {
                 // Add index cursor
                 cursors.Add(new LayoutItemCursor
                 {
                     Type = CursorType.Index,
                     Show = true,
                 });

                 // Add selection cursor
                 cursors.Add(new LayoutItemCursor
                     {
                         Type = CursorType.Selection,
                         Show = true,
                     });
             }

             return new LayoutAxisConfiguration
                        {
                            Type = axisType,
                            AxisOrientation = orientation,
                            ShowRuler = showRuler,
                            ShowGateIndicators = showGateIndicators,
                            Invert = invertDirection,
                            Zoom = new LayoutItemZoom
                                       {
                                           Enable = true,
                                           Ratio = 100,
                                           Show = showZoom,
                                           Start = 0
                                       },
                            Cursors = cursors
                        };
        }

        /// <summary>
        /// A 2x2 grid: two horizontal row splits under a vertical root. Only the top row's width
        /// proportion can be set; the bottom row keeps the 1.0 from CreateSplitNode.
        /// </summary>
        static private LayoutDisposition CreateLayoutWithFourScans(string layoutName, LayoutItemDispositionScan topLeftScan, LayoutItemDispositionScan topRightScan, LayoutItemDispositionScan bottomLeftScan, LayoutItemDispositionScan bottomRightScan, double topSectionWidthProportion = 1)
        {
            LayoutItemDispositionSplit topSplit = CreateSplitNode(OrientationType.Horizontal);
            topSplit.ScanChildNodes.Add(topLeftScan);
            topSplit.ScanChildNodes.Add(topRightScan);
            topSplit.Width.LayoutProportion = topSectionWidthProportion;

            LayoutItemDispositionSplit bottomSplit = CreateSplitNode(OrientationType.Horizontal);
            bottomSplit.ScanChildNodes.Add(bottomLeftScan);
            bottomSplit.ScanChildNodes.Add(bottomRightScan);

            LayoutItemDispositionSplit rootSplit = CreateSplitNode(OrientationType.Vertical);
            rootSplit.SplitterChildNodes.Add(topSplit);
            rootSplit.SplitterChildNodes.Add(bottomSplit);

            return new LayoutDisposition
                       {
                           DebugName = layoutName,
                           Split = rootSplit
                       };
        }

        /// <summary>
        /// Exactly one of Split and Scan is non-null in the result. With showBottomPart the two
        /// leaves share a vertical split; otherwise the top leaf alone becomes Scan.
        /// </summary>
        static private LayoutDisposition CreateDispositionWithVerticalSplit(string debugName,
                                                                            bool showBottomPart,
                                                                            Func<LayoutItemDispositionScan> topPart,
                                                                            Func<LayoutItemDispositionScan> bottomPart)
        {
            LayoutItemDispositionSplit splitNode = null;
            LayoutItemDispositionScan scanNode = null;
            // The top factory always runs. The bottom factory runs only when that part is shown,
            // so no unused table node is built.
            var top = topPart();
            if (showBottomPart)
            {
                var bottom = bottomPart();
                splitNode = CreateSplitNode(OrientationType.Vertical);
                splitNode.ScanChildNodes.Add(top);
                splitNode.ScanChildNodes.Add(bottom);
            }
            else
            {
                scanNode = top;
            }

            return new LayoutDisposition { DebugName = debugName, Split = splitNode, Scan = scanNode };
        }

        /// <summary>
        /// Adds one S-scan per group id, in list order, to rootNode's scan children. Each takes the
        /// next scanId through the shared ref counter, so the caller's counter ends past the last
        /// id given.
        /// </summary>
        static private void AddMultipleSscan(IReadOnlyList<uint> groupIds, LayoutItemDispositionSplit rootNode, double scanWidthProportion, ref int scanId)
        {
            foreach (var groupId in groupIds)
            {
                // Each S-scan has no palette, is tied to its group rather than the current one,
                // and keeps cursors, zoom and gate indicators.
                var sScanNode = CreateSScanNode(scanId++, 0, true, 1, false, (int)groupId, false, true, true, true, true, true);
                sScanNode.Width.LayoutProportion = scanWidthProportion;
                sScanNode.SScanDescriptor.DataDescriptor.GroupId = (int)groupId;
                sScanNode.SScanDescriptor.DataDescriptor.UseCurrentGroup = false;
                // IsMultiGroup can only be turned on after creation, because CreateDataDescriptor
                // always sets it to false.
                sScanNode.SScanDescriptor.DataDescriptor.IsMultiGroup = true;

                rootNode.ScanChildNodes.Add(sScanNode);
            }
        }

        private static void AddMultipleBscan(
            IReadOnlyList<uint> groupIds,
            LayoutItemDispositionSplit rootNode,
            double scanWidthProportion,
            ref int scanId,
            bool vertical,
            bool showScanAxis,
            bool invertUltrasoundRulerDirection)
        {
            // count is the 1-based position in the list. scanCount marks which position may show
            // the scan index rulers: the first (1) in vertical mode, the last (groupIds.Count)
            // otherwise.
            int count = 0;
            int scanCount = vertical ? 1 : groupIds.Count;

            foreach (var groupId in groupIds)
            {
                count++;
                // In horizontal mode with 3 groups, only count 3 matches. In vertical mode only
                // count 1 matches. The rulers appear only when showScanAxis also allows them.
                bool showScanAxisThisNode = count == scanCount;
                // Vertical B-scans are rotated by 270. In that mode the proportion goes to the
                // height, otherwise to the width.
                double rotationAngle = vertical ? 270 : 0;

                // The palette is always hidden, and the ultrasound ruler and its zoom are always
                // shown.
                LayoutItemDispositionScan bScanNode = CreateBScanNode(scanId++, true, invertUltrasoundRulerDirection, true, showScanAxis && showScanAxisThisNode, 1, false, rotationAngle);
                if (vertical)
                {
                    bScanNode.Height.LayoutProportion = scanWidthProportion;
                }
                else
                {
                    bScanNode.Width.LayoutProportion = scanWidthProportion;
                }

                // The uint group id is cast to int, the node stops following the current group,
                // and it is marked multi-group.
                bScanNode.BScanDescriptor.DataDescriptor.GroupId = (int)groupId;
                bScanNode.BScanDescriptor.DataDescriptor.UseCurrentGroup = false;
                bScanNode.BScanDescriptor.DataDescriptor.IsMultiGroup = true;

                rootNode.ScanChildNodes.Add(bScanNode);
            }
        }

        /// <summary>
        /// Each tuple's Item1 is the group id. Item2 is compared with 1 to cap the C-scan's size at
        /// CScanSingleContextMaximumPixels.
        /// </summary>
        private static void AddMultipleCscan(
            List<Tuple<uint, int>> groupIds,
            LayoutItemDispositionSplit rootNode,
            double scanProportion,
            ref int scanId,
            bool isVertical,
            bool showScanAxis)
        {
            int count = 0;
            // As in AddMultipleBscan, the axis goes to the first node in vertical mode and to the
            // last in horizontal mode. Here showScanAxis is already folded into
            // showScanAxisThisNode.
            int scanCount = isVertical ? 1 : groupIds.Count;

            foreach (var group in groupIds)
            {
                count++;
                bool showScanAxisThisNode = showScanAxis && (count == scanCount);
                double rotationAngle = isVertical ? 270 : 0;

                LayoutItemDispositionScan cScanNode = CreateCScanNode(scanId++, false, PaletteType.Colors, (int)group.Item1, false, 0, showScanAxisThisNode, rotationAngle, isVertical);
                // The proportion, the pixel cap and the last-node flag all go to the same
                // dimension: the width for vertical C-scans, the height for horizontal ones.
                // LayoutItemDimension is assumed to be a reference type here, since the changes
                // are made through this local and are expected to reach the node.
                var dimension = isVertical ? cScanNode.Width : cScanNode.Height;
                dimension.LayoutProportion = scanProportion;

                // When Item2 is 1, the chosen dimension is capped at 30 pixels.
                if (group.Item2 == 1 )
                {
                    dimension.MaximumPixels = CScanSingleContextMaximumPixels;
                }

                // IsMultiLastNode goes only on the node that shows the scan axis, so no node gets
                // it when showScanAxis is false.
                if (showScanAxisThisNode)
                {
                    dimension.IsMultiLastNode = true;
                }

                cScanNode.CScanDescriptor.DataDescriptor.GroupId = (int)group.Item1;
                cScanNode.CScanDescriptor.DataDescriptor.UseCurrentGroup = false;
                cScanNode.CScanDescriptor.DataDescriptor.IsMultiGroup = true;

                rootNode.ScanChildNodes.Add(cScanNode);

                // In horizontal mode a 2-pixel vertical spacer follows every C-scan except the one
                // showing the axis. In vertical mode a 2-pixel horizontal spacer follows every
                // C-scan, including the first. Spacer ids are DefaultSpacerNodeStartId plus the
                // already incremented scanId, so they are unique within one call.
                if ((showScanAxisThisNode == false ) && (isVertical==false))
                {
                    LayoutItemDispositionScan spacerNode = CreateSpacerNode(DefaultSpacerNodeStartId + scanId, isVertical ? OrientationType.Horizontal : OrientationType.Vertical, 2);
                    rootNode.ScanChildNodes.Add(spacerNode);
                }
                else if (isVertical)
                {
                    LayoutItemDispositionScan spacerNode = CreateSpacerNode(DefaultSpacerNodeStartId + scanId, isVertical ? OrientationType.Horizontal : OrientationType.Vertical, 2);
                    rootNode.ScanChildNodes.Add(spacerNode);

                }
            }
        }

        /// <summary>
        /// Adds one TFM top projection per group to rootNode in list order, each with width
        /// proportion scanWidthProportion, no palette and its own group. Ids come from the shared
        /// ref counter.
        /// </summary>
        private static void AddMultipleTfmTop(IReadOnlyList<uint> groupIds, LayoutItemDispositionSplit rootNode, double scanWidthProportion, ref int scanId)
        {
            int count = 0;
            bool showScanAxis = false;

            foreach (var groupId in groupIds)
            {
                count++;
                // Only the last node turns showScanAxis on; earlier nodes are built with the probe
                // index ruler and zoom hidden.
                if (count == groupIds.Count)
                {
                    showScanAxis = true;
                }

                LayoutItemDispositionScan tfmEndNode = CreateTotalFocusingMethodTopScanNode(scanId++, false, (int)groupId, false, showScanAxis);
                tfmEndNode.Width.LayoutProportion = scanWidthProportion;
                tfmEndNode.TotalFocusingMethodScrollingScanDescriptor.DataDescriptor.GroupId = (int)groupId;
                tfmEndNode.TotalFocusingMethodScrollingScanDescriptor.DataDescriptor.UseCurrentGroup = false;
                tfmEndNode.TotalFocusingMethodScrollingScanDescriptor.DataDescriptor.IsMultiGroup = true;

                rootNode.ScanChildNodes.Add(tfmEndNode);
            }
        }

        /// <summary>
        /// Same as AddMultipleTfmTop but builds side projections. Only the last node shows the scan
        /// axis, and each node is tied to its own group and marked multi-group.
        /// </summary>
        private static void AddMultipleTfmSide(IReadOnlyList<uint> groupIds, LayoutItemDispositionSplit rootNode, double scanWidthProportion, ref int scanId)
        {
            int count = 0;
            bool showScanAxis = false;

            foreach (var groupId in groupIds)
            {
                count++;
                if (count == groupIds.Count)
                {
                    showScanAxis = true;
                }

                LayoutItemDispositionScan tfmEndNode = CreateTotalFocusingMethodSideScanNode(scanId++, false, (int)groupId, false, showScanAxis);
                tfmEndNode.Width.LayoutProportion = scanWidthProportion;
                tfmEndNode.TotalFocusingMethodScrollingScanDescriptor.DataDescriptor.GroupId = (int)groupId;
                tfmEndNode.TotalFocusingMethodScrollingScanDescriptor.DataDescriptor.UseCurrentGroup = false;
                tfmEndNode.TotalFocusingMethodScrollingScanDescriptor.DataDescriptor.IsMultiGroup = true;

                rootNode.ScanChildNodes.Add(tfmEndNode);
            }
        }
    }
}
