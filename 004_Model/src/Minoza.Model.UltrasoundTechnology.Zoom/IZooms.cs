using Minoza.Model.Data;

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
    }
}
