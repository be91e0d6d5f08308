using Minoza.Model.Setup.Layout.Scan.Descriptors;

namespace Minoza.Model.Setup.Layout.NodeDefinitions
{
    /// <summary>
    /// A scan node of a layout disposition: its size and the descriptor of its scan (one of them is set).
    /// </summary>
    public class LayoutItemDispositionScan
    {
        /// <summary>
        /// Gets or sets whether the scan is selected.
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets or sets the width of the node; null to fill.
        /// </summary>
        public LayoutItemDimension Width { get; set; }

        /// <summary>
        /// Gets or sets the height of the node; null to fill.
        /// </summary>
        public LayoutItemDimension Height { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of an A-scan.
        /// </summary>
        public LayoutAScanDescriptor AScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a B-scan.
        /// </summary>
        public LayoutBScanDescriptor BScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a C-scan.
        /// </summary>
        public LayoutCScanDescriptor CScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of an S-scan.
        /// </summary>
        public LayoutSScanDescriptor SScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a scan plan.
        /// </summary>
        public LayoutScanPlanDescriptor ScanPlanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of an envelope scan.
        /// </summary>
        public LayoutEnvelopeScanDescriptor EnvelopeScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of an end scan.
        /// </summary>
        public LayoutEndScanDescriptor EndScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a total focusing method end scan.
        /// </summary>
        public LayoutTotalFocusingMethodEndScanDescriptor TotalFocusingMethodEndScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a total focusing method scrolling scan.
        /// </summary>
        public LayoutTotalFocusingMethodScrollingScanDescriptor TotalFocusingMethodScrollingScanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a total focusing method A-scan.
        /// </summary>
        public LayoutTFMAscanDescriptor TFMAscanDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the descriptor of a custom scan (readings, indication table, spacer...).
        /// </summary>
        public LayoutCustomScanDescriptor CustomScanDescriptor { get; set; }
    }
}
