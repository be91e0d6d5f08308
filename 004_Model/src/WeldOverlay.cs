/*
 * Holds weld overlay data for drawing: four axis properties set by Initialize, a list of sections
 * that each carry left and right segment lists, and a list of custom segments. OverlayChanged lets
 * observers react when either list is assigned.
 */
using System;
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using FoundationCLI.Geometry3D;

namespace Minoza.Model.Layout
{
    internal class WeldOverlay : IWeldOverlay
    {
        public event EventHandler OverlayChanged;

        public INumericProperty<double> AxisXStart { get; private set; }

        public INumericProperty<double> AxisXRange { get; private set; }

        public INumericProperty<double> AxisYStart { get; private set; }

        public INumericProperty<double> AxisYRange { get; private set; }

        public IReadOnlyList<IWeldOverlaySection> Sections {
            get { return _sections; }
            set
            {
                // Equals is called on the incoming value, so it must not be null; for list types
                // that don't override Equals, only assigning the very same instance skips the
                // event.
                if (value.Equals(_sections))
	            {
		            return;
	            }

                _sections = value;
                OverlayChanged?.Invoke(this, EventArgs.Empty);                
            }
        }

        public IReadOnlyList<ISegment> CustomWeldOverlaySegments
        {
            get { return _customWeldOverlaySegments; }
            set
            {
                // With no equality check here, every assignment raises OverlayChanged, even one
                // that reassigns the same list.
                _customWeldOverlaySegments = value;
                OverlayChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Only stores the four properties and raises no OverlayChanged; calling it again replaces
        /// them.
        /// </summary>
        public void Initialize(INumericProperty<double> axisXStart, INumericProperty<double> axisXRange, INumericProperty<double> axisYStart, INumericProperty<double> axisYRange)
        {
            AxisXStart = axisXStart;
            AxisXRange = axisXRange;
            AxisYStart = axisYStart;
            AxisYRange = axisYRange;
        }

        private IReadOnlyList<IWeldOverlaySection> _sections;
        private IReadOnlyList<ISegment> _customWeldOverlaySegments;
    }

    /// <summary>
    /// Immutable pair of segment lists, stored as given without copying or null checks.
    /// </summary>
    internal class WeldOverlaySection : IWeldOverlaySection
    {
        public WeldOverlaySection(IReadOnlyList<ISegment> leftSegments, IReadOnlyList<ISegment> rightSegments)
        {
            LeftSegments = leftSegments;
            RightSegments = rightSegments;
        }

        public IReadOnlyList<ISegment> LeftSegments { get; }

        public IReadOnlyList<ISegment> RightSegments { get; }
    }
}
