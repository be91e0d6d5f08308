// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Data;
using UltrasoundFoundation.Data;

namespace Minoza.BusinessCore.Data
{
    /// <summary>
    /// A C-scan datum of a cycle (a reading of a gate or of the A-scan).
    /// </summary>
    public interface ICScanData : IUltrasoundData
    {
        /// <summary>Gets the status of the datum.</summary>
        CScanDataStatus Status { get; }

        /// <summary>Gets the axis the value is expressed on.</summary>
        IReadOnlyAxis Axis { get; }

        /// <summary>Gets the start of the gate the datum was read in.</summary>
        float GateStart { get; }

        /// <summary>Gets the range of the gate the datum was read in.</summary>
        float GateRange { get; }

        /// <summary>Gets the threshold of the gate the datum was read in.</summary>
        float GateThreshold { get; }

        /// <summary>Gets the correction applied to a position.</summary>
        UltrasoundPositionCorrectionType CorrectionType { get; }

        /// <summary>Gets whether the signal crossed the gate threshold.</summary>
        bool IsDetected { get; }

        /// <summary>Gets whether the datum lies out of its valid range.</summary>
        bool IsOutOfRange { get; }

        /// <summary>Gets whether no datum was acquired.</summary>
        bool IsNoData { get; }

        /// <summary>Gets whether the signal saturated.</summary>
        bool IsSaturated { get; }

        /// <summary>Gets whether the gate was synchronized.</summary>
        bool IsSynchronized { get; }

        /// <summary>Gets whether the value is valid.</summary>
        bool IsValid { get; }

        /// <summary>Gets the value.</summary>
        float Value { get; }

        /// <summary>Gets what the value measures.</summary>
        DataType Type { get; }

        /// <summary>
        /// Gets the value and status as a <see cref="CScanData"/>.
        /// </summary>
        /// <returns>The datum.</returns>
        CScanData ToData();
    }
}
