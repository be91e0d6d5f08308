// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Data;
using FoundationCLI.Geometry3D;
using Minoza.BusinessCore.Data;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The total focusing method end view of one cycle: a polyline per column.
    /// </summary>
    public sealed class VolumetricPolylineDataCollection : IVolumetricPolylineDataCollection
    {
        private readonly SortedDictionary<uint, IVolumetricPolylineData> _columns;

        /// <summary>
        /// Initializes a new instance of the <see cref="VolumetricPolylineDataCollection"/> class.
        /// </summary>
        /// <param name="groupDataId">The identifier that tags the data.</param>
        /// <param name="columns">The polylines, by column.</param>
        /// <param name="indexAxis">The index axis of the columns.</param>
        /// <param name="depthAxis">The depth axis of the columns.</param>
        /// <param name="cycle">The cycle data the columns belong to.</param>
        public VolumetricPolylineDataCollection(int groupDataId, IDictionary<uint, IVolumetricPolylineData> columns, IReadOnlyAxis indexAxis,
            IReadOnlyAxis depthAxis, IUltrasoundData cycle)
        {
            GroupDataID = groupDataId;
            _columns = new SortedDictionary<uint, IVolumetricPolylineData>(columns);
            IndexAxis = indexAxis;
            DepthAxis = depthAxis;
            ConfigurationNumber = cycle.ConfigurationNumber;
            CycleID = cycle.CycleID;
            PublishedTimeStamps = cycle.PublishedTimeStamps;
        }

        /// <inheritdoc />
        public ulong ConfigurationNumber { get; }

        /// <inheritdoc />
        public ulong CycleID { get; }

        /// <inheritdoc />
        public TimeStamps PublishedTimeStamps { get; }

        /// <inheritdoc />
        public int GroupDataID { get; }

        /// <inheritdoc />
        public int Count => _columns.Count;

        /// <inheritdoc />
        public IEnumerable<uint> Keys => _columns.Keys;

        /// <inheritdoc />
        public IReadOnlyAxis IndexAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis DepthAxis { get; }

        /// <inheritdoc />
        public IVolumetricPolylineData this[uint columnId] => _columns[columnId];

        /// <inheritdoc />
        public IVolumetricPolylineData GetVolumetricPolylineDataAtPoint(Point point)
        {
            return _columns.Values
                .Where(column => column.PointCount > 0)
                .OrderBy(column => System.Math.Abs(column.PositionAt(0).Index - point.Y))
                .FirstOrDefault();
        }
    }
}
