using System.Collections.Generic;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Provides the zoom and pan states by identifier.
    /// </summary>
    public interface IZoomPanProvider
    {
        /// <summary>
        /// Gets the zoom and pan state of an identifier.
        /// </summary>
        IZoomPan Get(ZoomPanIdentifier identifier);

        /// <summary>
        /// Gets all the zoom and pan states.
        /// </summary>
        IEnumerable<IZoomPan> GetAll();

        /// <summary>
        /// Gets all data zoom pan.
        /// </summary>
        IEnumerable<IZoomPan> GetAllDataZoomPan();

        /// <summary>
        /// Gets all palette zoom pan.
        /// </summary>
        IEnumerable<IZoomPan> GetAllPaletteZoomPan();
    }
}
