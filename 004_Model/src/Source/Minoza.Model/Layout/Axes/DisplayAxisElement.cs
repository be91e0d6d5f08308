/*
 * Groups what is docked along one display axis: a dock order, an active flag that starts true, an
 * optional ruler, zoom bar and palette bar, and a collection of indicators. The concrete parts can
 * be set here, but the interface exposes them only as read-only interface types.
 */
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;

namespace Minoza.Model.Layout.Axes
{
    internal sealed class DisplayAxisElement : IDisplayAxisElement
    {
        public int DockOrder { get; }
        public IValueProperty<bool> IsActive => _isActive;
        public Ruler Ruler { get; set; }
        IRuler IDisplayAxisElement.Ruler => Ruler;
        public ZoomBar ZoomBar { get; set; }
        IZoomBar IDisplayAxisElement.ZoomBar => ZoomBar;
        public PaletteBar PaletteBar { get; set; }
        IPaletteBar IDisplayAxisElement.PaletteBar => PaletteBar;
        /// <summary>
        /// Each Has flag is just a null check on the matching part.
        /// </summary>
        public bool HasRuler => Ruler != null;
        public bool HasZoomBar => ZoomBar != null;
        public bool HasPaletteBar => PaletteBar != null;

        public bool ShowGateIndicators { get; set; }
        public AxisIndicatorCollection Indicators { get; }
        BaseUtil.Net.Collections.IObservableReadOnlyList<IAxisIndicator> IDisplayAxisElement.Indicators => Indicators;

        private readonly ValueProperty<bool> _isActive;

        public DisplayAxisElement(int dockOrder)
        {
            DockOrder = dockOrder;
            _isActive = PropertiesUtils.CreateValueProperty(true);
            Indicators = new AxisIndicatorCollection();
        }

        /// <summary>
        /// Disposes every part assigned at this moment and skips absent bars; disposing Indicators
        /// also disposes each indicator it holds.
        /// </summary>
        public void Dispose()
        {
            _isActive.Dispose();
            Indicators.Dispose();
            Ruler?.Dispose();
            ZoomBar?.Dispose();
            PaletteBar?.Dispose();
        }
    }
}
