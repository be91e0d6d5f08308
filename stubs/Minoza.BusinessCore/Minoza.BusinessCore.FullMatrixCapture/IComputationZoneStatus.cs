// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value.Data;

namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// The status of a total focusing method computation zone, with the part of the zone that can be computed.
    /// </summary>
    public interface IComputationZoneStatus
    {
        /// <summary>
        /// The status.
        /// </summary>
        ZoneStatusType Type { get; }

        /// <summary>
        /// Why the zone is not valid, or empty.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Smallest index offset of the part of the zone that can be computed.
        /// </summary>
        NumericValueData<double> PartialZoneMinIndex { get; }

        /// <summary>
        /// Largest index offset of the part of the zone that can be computed.
        /// </summary>
        NumericValueData<double> PartialZoneMaxIndex { get; }
    }
}
