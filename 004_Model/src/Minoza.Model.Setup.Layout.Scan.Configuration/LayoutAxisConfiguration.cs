using System.Collections.Generic;
using Minoza.Model.Setup.Enums;
using Minoza.Model.Setup.Layout.NodeDefinitions;

namespace Minoza.Model.Setup.Layout.Scan.Configuration
{
    /// <summary>
    /// An axis of a scan of a layout: its kind, orientation, ruler, zoom and cursors.
    /// </summary>
    public class LayoutAxisConfiguration
    {
        /// <summary>
        /// Gets or sets the kind of axis.
        /// </summary>
        public AxisType Type { get; set; }

        /// <summary>
        /// Gets or sets the orientation of the axis.
        /// </summary>
        public OrientationType AxisOrientation { get; set; }

        /// <summary>
        /// Gets or sets whether the axis runs the other way.
        /// </summary>
        public bool Invert { get; set; }

        /// <summary>
        /// Gets or sets whether the ruler of the axis is shown.
        /// </summary>
        public bool ShowRuler { get; set; }

        /// <summary>
        /// Gets or sets whether the gates are shown on the axis.
        /// </summary>
        public bool ShowGateIndicators { get; set; }

        /// <summary>
        /// Gets or sets the zoom of the axis.
        /// </summary>
        public LayoutItemZoom Zoom { get; set; } = new LayoutItemZoom();

        /// <summary>
        /// Gets or sets the cursors of the axis.
        /// </summary>
        public List<LayoutItemCursor> Cursors { get; set; } = new List<LayoutItemCursor>();
    }
}
