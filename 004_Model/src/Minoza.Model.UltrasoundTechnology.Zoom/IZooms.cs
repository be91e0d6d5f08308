using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// The zoom and pan states of a group.
    /// </summary>
    public interface IZooms
    {
        /// <summary>
        /// Gets zoom pan.
        /// </summary>
        IZoomPan GetZoomPan(AxisType axisType);

        /// <summary>
        /// Gets the zoom and pan of a palette.
        /// </summary>
        IZoomPan GetZoomPan(PaletteType paletteType);
    }
}
