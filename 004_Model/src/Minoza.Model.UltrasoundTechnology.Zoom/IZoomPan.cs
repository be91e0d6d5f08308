namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// A zoom and pan state along one axis, that can be changed.
    /// </summary>
    public interface IZoomPan : IReadOnlyZoomPan
    {
        /// <summary>
        /// Takes the zoom and pan state of another one.
        /// </summary>
        void CopyFrom(IReadOnlyZoomPan other);

        /// <summary>
        /// Tells whether zoomed.
        /// </summary>
        bool IsZoomed();

        /// <summary>
        /// Goes back to the whole range, without zoom.
        /// </summary>
        void Reset();

        /// <summary>
        /// Sets zoom and pan factors.
        /// </summary>
        void SetZoomAndPanFactors(double zoomFactor, double panFactor);

        /// <summary>
        /// Sets whether the user can zoom.
        /// </summary>
        void SetZoomable(bool status);

        /// <summary>
        /// Sets pan factor.
        /// </summary>
        void SetPanFactor(double factor);

        /// <summary>
        /// Sets zoom factor.
        /// </summary>
        void SetZoomFactor(double factor);
    }
}
