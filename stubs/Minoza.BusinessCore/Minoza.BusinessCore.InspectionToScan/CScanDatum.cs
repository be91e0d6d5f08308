// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Data;
using Minoza.BusinessCore.Data;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.InspectionToScan
{
    /// <summary>
    /// A C-scan datum of a cycle.
    /// </summary>
    public sealed class CScanDatum : ICScanData
    {
        private readonly IUltrasoundData _cycle;

        /// <summary>
        /// Initializes a new instance of the <see cref="CScanDatum"/> class.
        /// </summary>
        /// <param name="cycle">The cycle data the datum belongs to.</param>
        /// <param name="value">The value.</param>
        /// <param name="status">The status.</param>
        /// <param name="axis">The axis the value is expressed on.</param>
        public CScanDatum(IUltrasoundData cycle, float value, CScanDataStatus status, IReadOnlyAxis axis)
        {
            _cycle = cycle;
            Value = value;
            Status = status;
            Axis = axis;
        }

        /// <inheritdoc />
        public ulong ConfigurationNumber => _cycle.ConfigurationNumber;

        /// <inheritdoc />
        public ulong CycleID => _cycle.CycleID;

        /// <inheritdoc />
        public TimeStamps PublishedTimeStamps => _cycle.PublishedTimeStamps;

        /// <inheritdoc />
        public CScanDataStatus Status { get; }

        /// <inheritdoc />
        public IReadOnlyAxis Axis { get; }

        /// <inheritdoc />
        public float GateStart { get; set; }

        /// <inheritdoc />
        public float GateRange { get; set; }

        /// <inheritdoc />
        public float GateThreshold { get; set; }

        /// <inheritdoc />
        public UltrasoundPositionCorrectionType CorrectionType { get; set; }

        /// <inheritdoc />
        public bool IsDetected => Status.IsDetected;

        /// <inheritdoc />
        public bool IsOutOfRange => Status.IsOutOfRange;

        /// <inheritdoc />
        public bool IsNoData => Status.IsMissed;

        /// <inheritdoc />
        public bool IsSaturated => Status.IsSaturated;

        /// <inheritdoc />
        public bool IsSynchronized => Status.IsSynchronized;

        /// <inheritdoc />
        public bool IsValid => Status.IsAmplitudeValid || Status.IsPositionValid;

        /// <inheritdoc />
        public float Value { get; }

        /// <inheritdoc />
        public DataType Type { get; set; }

        /// <inheritdoc />
        public CScanData ToData()
        {
            return new CScanData(Value, Status);
        }
    }
}
