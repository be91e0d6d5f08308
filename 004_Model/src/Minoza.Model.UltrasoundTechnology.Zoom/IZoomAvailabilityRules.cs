using Minoza.Model.Data;
using Minoza.Model.Display.Palette;

namespace Minoza.Model.UltrasoundTechnology.Zoom
{
    /// <summary>
    /// Tells when zooming is available.
    /// </summary>
    public interface IZoomAvailabilityRules
    {
        /// <summary>
        /// Tells whether available.
        /// </summary>
        bool IsAvailable(AxisType axisType);

        /// <summary>
        /// Tells whether zooming a palette is available.
        /// </summary>
        bool IsAvailable(PaletteType paletteType);
    }
}
