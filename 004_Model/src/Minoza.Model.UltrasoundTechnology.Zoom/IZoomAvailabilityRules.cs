using Minoza.Model.Data;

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
    }
}
