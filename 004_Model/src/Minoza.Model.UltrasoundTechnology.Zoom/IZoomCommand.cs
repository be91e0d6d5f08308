using System.Collections.Generic;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Zooms and pans the views.
    /// </summary>
    public interface IZoomCommand
    {
        /// <summary>
        /// Resets all palette zoom and pan.
        /// </summary>
        void ResetAllPaletteZoomAndPan();

        /// <summary>
        /// Resets multiple zoom and pan.
        /// </summary>
        void ResetMultipleZoomAndPan(IEnumerable<ZoomPanIdentifier> identifiers);

        /// <summary>
        /// Resets zoom and pan.
        /// </summary>
        void ResetZoomAndPan(ZoomPanIdentifier identifier);

        /// <summary>
        /// Sets zoom and pan.
        /// </summary>
        void SetZoomAndPan(ZoomPanIdentifier identifier, double zoomFactor, double panFactor);
    }
}
