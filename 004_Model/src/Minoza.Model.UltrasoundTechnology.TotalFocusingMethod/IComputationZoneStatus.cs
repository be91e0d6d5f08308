using BaseUtil.Net.Value.Data;

namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The status of a TFM computation zone, with the part of the zone that can be computed.
    /// </summary>
    public interface IComputationZoneStatus
    {
        /// <summary>
        /// Gets the status.
        /// </summary>
        ZoneStatusType Type { get; }

        /// <summary>
        /// Gets why the zone is not valid, or empty.
        /// </summary>
        string ErrorMessage { get; }

        /// <summary>
        /// Gets the smallest index offset of the part of the zone that can be computed.
        /// </summary>
        NumericValueData<double> PartialZoneMinIndex { get; }

        /// <summary>
        /// Gets the largest index offset of the part of the zone that can be computed.
        /// </summary>
        NumericValueData<double> PartialZoneMaxIndex { get; }
    }
}
