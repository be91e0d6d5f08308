// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.FullMatrixCapture
{
    /// <summary>
    /// Status of a total focusing method computation zone.
    /// </summary>
    public enum ZoneStatusType
    {
        /// <summary>
        /// The zone is valid.
        /// </summary>
        Ok,

        /// <summary>
        /// The zone is valid with a warning.
        /// </summary>
        Warning,

        /// <summary>
        /// The zone is to be refined by a smart scan.
        /// </summary>
        SmartScanToRefine,

        /// <summary>
        /// The zone is to be computed by a smart scan.
        /// </summary>
        SmartScanToCompute
    }
}
