// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;
using BaseUtil.Net.Data;
using BaseUtil.Net.Unit;
using Minoza.BusinessCore.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// The A-scans of all the contexts of a formation in a cycle.
    /// </summary>
    public sealed class AScanFormationData : IAScanFormation
    {
        private readonly SortedDictionary<uint, IAScan> _aScans;

        /// <summary>
        /// Initializes a new instance of the <see cref="AScanFormationData"/> class.
        /// </summary>
        /// <param name="groupDataId">The identifier that tags the data.</param>
        /// <param name="aScans">The A-scans, by context; at least one.</param>
        public AScanFormationData(int groupDataId, IDictionary<uint, IAScan> aScans)
        {
            GroupDataID = groupDataId;
            _aScans = new SortedDictionary<uint, IAScan>(aScans);

            IAScan first = _aScans.Values.First();
            AmplitudeAxis = first.AmplitudeAxis;
            HalfPathDistanceAxis = first.HalfPathDistanceAxis;
            AngleCorrectedDepthAxis = first.AngleCorrectedDepthAxis;
            VolumeDepthAxis = first.VolumeDepthAxis;

            float surfaceStart = _aScans.Values.Min(aScan => System.Math.Min(aScan.PositionAt(0).AngleCorrectedSurface,
                aScan.PositionAt(aScan.PointCount - 1).AngleCorrectedSurface));
            float surfaceEnd = _aScans.Values.Max(aScan => System.Math.Max(aScan.PositionAt(0).AngleCorrectedSurface,
                aScan.PositionAt(aScan.PointCount - 1).AngleCorrectedSurface));
            double surfaceRange = System.Math.Max(surfaceEnd - surfaceStart, 1e-6);
            AngleCorrectedSurfaceAxis = new DiscreteAxis(UnitType.Meter, surfaceStart, surfaceRange, surfaceRange / System.Math.Max(1, _aScans.Count));
        }

        /// <inheritdoc />
        public int GroupDataID { get; }

        /// <inheritdoc />
        public int Count => _aScans.Count;

        /// <inheritdoc />
        public IEnumerable<uint> Keys => _aScans.Keys;

        /// <inheritdoc />
        public IEnumerable<IAScan> Values => _aScans.Values;

        /// <inheritdoc />
        public IReadOnlyAxis AmplitudeAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis AngleCorrectedSurfaceAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis HalfPathDistanceAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis AngleCorrectedDepthAxis { get; }

        /// <inheritdoc />
        public IReadOnlyAxis VolumeDepthAxis { get; }

        /// <inheritdoc />
        public IAScan this[uint contextId] => _aScans[contextId];

        /// <inheritdoc />
        public IAScan ElementAt(int index)
        {
            return _aScans.Values.ElementAt(index);
        }
    }
}
