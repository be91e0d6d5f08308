/*
 * Binds the zoom base to one axis and one read-only zoom/pan source. The base class builds the
 * start, end and center values and sends edits through the zoom command, while this class supplies
 * the factors and axis limits those calculations read and builds the four factor and percent
 * properties over the source's bounded values.
 */
using BaseUtil.Net.Value.Presentation;

namespace Minoza.Model.Layout.Axes
{
    internal sealed class AxisZoom : AxisZoomBase
    {
        #region private fields

        private readonly IAxis _referenceAxis;

        #endregion

        #region interface implementations

        public override INumericProperty<double> ZoomFactor { get; }

        public override INumericProperty<double> ZoomedInPercent { get; }

        public override INumericProperty<double> PanFactor { get; }

        public override INumericProperty<double> PanPercent { get; }

        #endregion

        #region construction and finalization

        public AxisZoom(IAxis referenceAxis, UltrasoundTechnology.Zoom.IReadOnlyZoomPan referenceZoomPan,
                        UltrasoundTechnology.Zoom.ZoomPanIdentifier zoomPanIdentifier,
                        UltrasoundTechnology.Zoom.IZoomCommand zoomCommand) :
            base(referenceAxis, referenceZoomPan, zoomPanIdentifier, zoomCommand)
        {
            // Assigned only after the base constructor has finished; the base calls GetAxisLimits
            // only from its setters, which need this field set.
            _referenceAxis = referenceAxis;

            // ZoomFactor and PanFactor are read-only views, while the two percent properties wrap
            // the same source values and are writable.
            ZoomFactor = CreateZoomFactorProperty(referenceZoomPan.ZoomFactor);
            PanFactor = CreatePanFactorProperty(referenceZoomPan.PanFactor);
            ZoomedInPercent = CreateZoomedInPercentProperty(referenceZoomPan.ZoomFactor);
            PanPercent = CreatePanPercentProperty(referenceZoomPan.PanFactor);
        }

        #endregion

        #region virtual methods

        protected override double GetZoomFactor()
        {
            return ReferenceZoomPan.ZoomFactor.Value;
        }

        protected override double GetPanFactor()
        {
            return ReferenceZoomPan.PanFactor.Value;
        }

        protected override void GetAxisLimits(out double axisStart, out double axisEnd)
        {
            axisStart = _referenceAxis.Start.Value;
            axisEnd = _referenceAxis.End.Value;
        }

        #endregion
    }
}
