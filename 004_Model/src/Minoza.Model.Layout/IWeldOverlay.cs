using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Layout
{
    /// <summary>
    /// The weld drawn over a scan: its sections and the custom weld segments, in the units of the scan axes.
    /// </summary>
    public interface IWeldOverlay
    {
        /// <summary>
        /// Raised when the drawing of the weld changes.
        /// </summary>
        event EventHandler OverlayChanged;

        /// <summary>
        /// Gets the start of the horizontal axis.
        /// </summary>
        INumericProperty<double> AxisXStart { get; }

        /// <summary>
        /// Gets the length of the horizontal axis.
        /// </summary>
        INumericProperty<double> AxisXRange { get; }

        /// <summary>
        /// Gets the start of the vertical axis.
        /// </summary>
        INumericProperty<double> AxisYStart { get; }

        /// <summary>
        /// Gets the length of the vertical axis.
        /// </summary>
        INumericProperty<double> AxisYRange { get; }

        /// <summary>
        /// Gets the sections of the weld.
        /// </summary>
        IReadOnlyList<IWeldOverlaySection> Sections { get; }

        /// <summary>
        /// Gets the segments of the custom weld.
        /// </summary>
        IReadOnlyList<ISegment> CustomWeldOverlaySegments { get; }
    }
}
