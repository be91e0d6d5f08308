// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using BaseUtil.Net.Data;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// A column of the total focusing method image: amplitudes along a polyline of the inspected volume.
    /// </summary>
    public interface IVolumetricPolylineData
    {
        /// <summary>Gets the number of points.</summary>
        int PointCount { get; }

        /// <summary>Gets the amplitudes of the points.</summary>
        IReadOnlyList<float> Amplitudes { get; }

        /// <summary>Gets the positions of the points.</summary>
        IReadOnlyList<VolumePosition> Positions { get; }

        /// <summary>Gets the amplitude axis.</summary>
        IReadOnlyAxis AmplitudeAxis { get; }

        /// <summary>Gets the depth axis.</summary>
        IReadOnlyAxis DepthAxis { get; }

        /// <summary>
        /// Gets the amplitude of a point.
        /// </summary>
        /// <param name="index">The index of the point.</param>
        /// <returns>The amplitude.</returns>
        float AmplitudeAt(int index);

        /// <summary>
        /// Gets the position of a point.
        /// </summary>
        /// <param name="index">The index of the point.</param>
        /// <returns>The position.</returns>
        VolumePosition PositionAt(int index);
    }
}
