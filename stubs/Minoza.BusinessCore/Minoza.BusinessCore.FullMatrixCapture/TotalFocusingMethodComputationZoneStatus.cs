// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value.Data;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The status of a total focusing method computation zone.
    /// </summary>
    public sealed class TotalFocusingMethodComputationZoneStatus : IComputationZoneStatus
    {
        /// <summary>
        /// Creates a status.
        /// </summary>
        public TotalFocusingMethodComputationZoneStatus(ZoneStatusType type, string errorMessage, NumericValueData<double> partialZoneMinIndex, NumericValueData<double> partialZoneMaxIndex)
        {
            Type = type;
            ErrorMessage = errorMessage;
            PartialZoneMinIndex = partialZoneMinIndex;
            PartialZoneMaxIndex = partialZoneMaxIndex;
        }

        /// <summary>
        /// The status.
        /// </summary>
        public ZoneStatusType Type { get; }

        /// <summary>
        /// Why the zone is not valid, or empty.
        /// </summary>
        public string ErrorMessage { get; }

        /// <summary>
        /// Smallest index offset of the part of the zone that can be computed.
        /// </summary>
        public NumericValueData<double> PartialZoneMinIndex { get; }

        /// <summary>
        /// Largest index offset of the part of the zone that can be computed.
        /// </summary>
        public NumericValueData<double> PartialZoneMaxIndex { get; }
    }
}
