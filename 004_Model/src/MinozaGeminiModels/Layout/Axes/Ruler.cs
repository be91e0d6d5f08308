/*
 * Exposes a read-only view of a reference axis together with the visible window a reference zoom
 * selects on it. The axis start, range and end are wrapped in decorators. The zoom and pan factors
 * are passed through from the reference zoom. The constructor computes initial start and end
 * ratios from those two factors, stores them in bounded properties limited to 0..1, and subscribes
 * to both factors. Any later zoom or pan change therefore recomputes both ratios through
 * UpdateZoomedRatios and SetZoomedRatios. Dispose stops those subscriptions before disposing the
 * properties the ruler created.
 */
using System;
using BaseUtil;
using BaseUtil.Net;
using BaseUtil.Net.Value;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Display.Colors;
using Minoza.Model.Tool;
using Minoza.Model.Tool.Property;

namespace Minoza.Model.Layout.Axes
{
    /// <summary>
    /// Implementation of the domain model IRuler.
    /// </summary>
    internal sealed class Ruler : IRuler, IDisposable
    {
        #region Fields

        /// <summary>
        /// Zoomed ratios are fractions of the full axis, so 0 is the axis start and 1 its end;
        /// these are the bounds given to both ratio properties.
        /// </summary>
        private const float MinimumZoomedRatio = 0f;
        private const float MaximumZoomedRatio = 1f;

        private readonly IAxisZoom _referenceZoom;
        /// <summary>
        /// Holds the two triggers on the reference zoom's factors, so Dispose can stop them
        /// together.
        /// </summary>
        private readonly PropertyChangedActionTriggerCollection _referenceZoomObservers = new PropertyChangedActionTriggerCollection();

        private readonly NumericPropertyDecorator<double> _start;
        private readonly NumericPropertyDecorator<double> _range;
        private readonly NumericPropertyDecorator<double> _end;

        /// <summary>
        /// Writable backing values obtained through the out parameter of CreateNumericProperty;
        /// only SetZoomedRatios writes them, while callers see the paired properties.
        /// </summary>
        private readonly BoundedValue<double> _zoomedStartRatioValue;
        private readonly BaseUtil.Net.Value.Presentation.NumericProperty<double> _zoomedStartRatioProperty;

        private readonly BoundedValue<double> _zoomedEndRatioValue;
        private readonly BaseUtil.Net.Value.Presentation.NumericProperty<double> _zoomedEndRatioProperty;

        private readonly ValueProperty<bool> _showTicks;
        private readonly ValueProperty<Color> _color;
        private readonly ValueProperty<Color> _textColor;

        #endregion // Fields

        #region IRuler

        public INumericProperty<double> Start { get { return _start; } }
        public INumericProperty<double> Range { get { return _range; } }
        public INumericProperty<double> End { get { return _end; } }

        public INumericProperty<double> ZoomedStartRatio { get { return _zoomedStartRatioProperty; } }
        public INumericProperty<double> ZoomedEndRatio { get { return _zoomedEndRatioProperty; } }
        public INumericProperty<double> ZoomFactor { get; private set; }
        public INumericProperty<double> PanFactor { get; private set; }

        public IValueProperty<bool> ShowTicks { get { return _showTicks; } }
        public IValueProperty<Color> Color { get { return _color; } }
        public IValueProperty<Color> TextColor { get { return _textColor; } }

        #endregion // IRuler

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="referenceAxis">Reference axis for this ruler.</param>
        /// <param name="referenceZoom">Reference zoom.</param>
        public Ruler(IAxis referenceAxis, IAxisZoom referenceZoom)
        {
            // The parameter names are passed as strings, so they must be kept in step if a
            // parameter is renamed.
            if (referenceAxis == null)
            {
                throw new ArgumentNullException("referenceAxis");
            }

            if (referenceZoom == null)
            {
                throw new ArgumentNullException("referenceZoom");
            }

            _referenceZoom = referenceZoom;

            // These are the reference zoom's own properties, not properties this ruler creates, so
            // Dispose leaves them alone.
            ZoomFactor = _referenceZoom.ZoomFactor;
            PanFactor = _referenceZoom.PanFactor;

            // Each axis value is wrapped in a decorator over the reference axis, and
            // OverrideReadOnly is called with true on each.
            _start = new NumericPropertyDecorator<double>(referenceAxis.Start);
            _start.OverrideReadOnly(true);

            _range = new NumericPropertyDecorator<double>(referenceAxis.Range);
            _range.OverrideReadOnly(true);

            _end = new NumericPropertyDecorator<double>(referenceAxis.End);
            _end.OverrideReadOnly(true);

            double zoomedStartRatioValue;
            double zoomedEndRatioValue;
            // The ratios are computed before the properties exist, because they become the initial
            // values of those properties.
            Ruler.CalculateZoomedRatios(_referenceZoom, out zoomedStartRatioValue, out zoomedEndRatioValue);

            _zoomedStartRatioProperty = PropertiesUtils.CreateNumericProperty<double>(zoomedStartRatioValue, Ruler.MinimumZoomedRatio, Ruler.MaximumZoomedRatio, true, out _zoomedStartRatioValue);
            _zoomedEndRatioProperty = PropertiesUtils.CreateNumericProperty<double>(zoomedEndRatioValue, Ruler.MinimumZoomedRatio, Ruler.MaximumZoomedRatio, true, out _zoomedEndRatioValue);

            _showTicks = PropertiesUtils.CreateValueProperty(true, false);
            _color = PropertiesUtils.CreateValueProperty(UltrasoundColors.UltrasoundHalfPathRulerColor, false);
            _textColor = PropertiesUtils.CreateValueProperty(UltrasoundColors.TextColorForLightRulerColor, false);

            // Both factors feed the same handler, since each ratio depends on both zoom and pan.
            _referenceZoomObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger<double>(referenceZoom.ZoomFactor, HandleReferenceZoomPanChange));
            _referenceZoomObservers.Add(PropertyChangeActionTriggerFactory.CreateValueActionTrigger<double>(referenceZoom.PanFactor, HandleReferenceZoomPanChange));
        }

        #endregion // Constructors

        #region IDisposable

        /// <summary>
        /// Implements IDisposable.
        /// </summary>
        public void Dispose()
        {
            // Listening is stopped first, so that a late zoom or pan change cannot write into
            // ratio values that are being disposed.
            _referenceZoomObservers.ClearAndStopAllListening();

            _start.Dispose();
            _range.Dispose();
            _end.Dispose();

            _zoomedStartRatioProperty.Dispose();
            _zoomedEndRatioProperty.Dispose();

            _showTicks.Dispose();
            _color.Dispose();
            _textColor.Dispose();
        }

        #endregion // IDisposable

        #region Event Handlers

        /// <summary>
        /// React to changes in the reference zoom ( zoom factor or pan factor have changed ).
        /// </summary>
        /// <param name="unused"><c>Unused.</c></param>
        private void HandleReferenceZoomPanChange(double unused)
        {
            // The new value is ignored; the recalculation rereads both factors from the reference
            // zoom.
            UpdateZoomedRatios();
        }

        #endregion // Event Handlers

        #region Internal Methods

        /// <summary>
        /// Wrapper to recalculate and update zoomed ratios properties.
        /// </summary>
        private void UpdateZoomedRatios()
        {
            double startRatio;
            double endRatio;

            Ruler.CalculateZoomedRatios(_referenceZoom, out startRatio, out endRatio);
            SetZoomedRatios(startRatio, endRatio);
        }

        #endregion // Internal Methods

        #region Private methods

        /// <summary>
        /// Calculate the ratios of this axis based on its axis zoom.
        /// </summary>
        /// <param name="axisZoom">Axis zoom.</param>
        /// <param name="startRatio">OUT - Zoomed start ratio.</param>
        /// <param name="endRatio">OUT - Zoomed end ratio.</param>
        private static void CalculateZoomedRatios(IAxisZoom axisZoom, out double startRatio, out double endRatio)
        {
            double zoomFactorValue = axisZoom.ZoomFactor.Value;
            double panFactorValue = axisZoom.PanFactor.Value;

            // The visible fraction is the inverse of the zoom, and pan places it within the hidden
            // remainder. For example, zoom 4 and pan 0.5 give a range of 0.25, a remainder of
            // 0.75, a start of 0.375 and an end of 0.625. At zoom 1 the result is 0..1 whatever
            // the pan.
            double zoomedRange = 1d / zoomFactorValue;
            double excludedRange = 1d - zoomedRange;

            // Pan 0 puts the window at the axis start and pan 1 puts it at the axis end, since
            // start plus range then equals 1.
            startRatio = excludedRange * panFactorValue;
            endRatio = startRatio + zoomedRange;
        }

        /// <summary>
        /// Sets the zoomed ratios for the start and end of this axis.
        /// </summary>
        /// <param name="zoomedStartRatio">Zoomed start ratio.</param>
        /// <param name="zoomedEndRatio">Zoomed end ratio.</param>
        private void SetZoomedRatios(double zoomedStartRatio, double zoomedEndRatio)
        {
            // The start is written before the end, and each write is a separate update of its own
            // property.
            _zoomedStartRatioValue.SetValue(zoomedStartRatio);
            _zoomedEndRatioValue.SetValue(zoomedEndRatio);
        }

        #endregion // Private methods
    }
}
