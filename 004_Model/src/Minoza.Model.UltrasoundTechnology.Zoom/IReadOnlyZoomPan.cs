using BaseUtil.Net.Value;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// A zoom and pan state along one axis.
    /// </summary>
    public interface IReadOnlyZoomPan
    {
        /// <summary>
        /// Gets the is zoomable.
        /// </summary>
        IObservableValue<bool> IsZoomable { get; }

        /// <summary>
        /// Gets the pan factor.
        /// </summary>
        IBoundedValue<double> PanFactor { get; }

        /// <summary>
        /// Gets the zoom and pan state as plain data.
        /// </summary>
        ZoomPanData ToData();

        /// <summary>
        /// Gets the zoom factor.
        /// </summary>
        IBoundedValue<double> ZoomFactor { get; }
    }
}
