using Minoza.Model.Tool;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// The zoom and pan factors of a zoom and pan state, as plain data.
    /// </summary>
    public struct ZoomPanData
    {
        /// <summary>
        /// The data of a state that is not zoomed.
        /// </summary>
        public static readonly ZoomPanData UnZommed = new ZoomPanData(ZoomPanUtils.DefaultZoomFactor, ZoomPanUtils.DefaultPanFactor);

        /// <summary>
        /// Initializes a new instance of the <see cref="ZoomPanData"/> struct.
        /// </summary>
        public ZoomPanData(double zoomFactor, double panFactor)
        {
            ZoomFactor = zoomFactor;
            PanFactor = panFactor;
        }

        /// <summary>
        /// Gets the zoom factor (1 when not zoomed).
        /// </summary>
        public double ZoomFactor { get; }

        /// <summary>
        /// Gets the pan factor (the relative position of the zoomed window, from 0 to 1).
        /// </summary>
        public double PanFactor { get; }
    }
}
