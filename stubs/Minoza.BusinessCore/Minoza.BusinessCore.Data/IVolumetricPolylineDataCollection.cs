// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Data;
using FoundationCLI.Geometry3D;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// The total focusing method end view of one cycle: a polyline per column.
    /// </summary>
    public interface IVolumetricPolylineDataCollection : IUltrasoundData
    {
        /// <summary>Gets the identifier that tags the data (the group data identifier of the configuration).</summary>
        int GroupDataID { get; }

        /// <summary>Gets the number of columns.</summary>
        int Count { get; }

        /// <summary>Gets the columns.</summary>
        IEnumerable<uint> Keys { get; }

        /// <summary>Gets the index axis of the columns.</summary>
        IReadOnlyAxis IndexAxis { get; }

        /// <summary>Gets the depth axis of the columns.</summary>
        IReadOnlyAxis DepthAxis { get; }

        /// <summary>
        /// Gets the polyline of a column.
        /// </summary>
        /// <param name="columnId">The column.</param>
        IVolumetricPolylineData this[uint columnId] { get; }

        /// <summary>
        /// Gets the polyline of the column nearest to a point of the volume.
        /// </summary>
        /// <param name="point">The point, in metres.</param>
        /// <returns>The polyline; null when there is none.</returns>
        IVolumetricPolylineData GetVolumetricPolylineDataAtPoint(Point point);
    }
}
