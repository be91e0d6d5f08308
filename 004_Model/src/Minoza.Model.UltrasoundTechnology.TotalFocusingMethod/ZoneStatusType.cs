namespace Minoza.Model.UltrasoundTechnology.TotalFocusingMethod
{
    /// <summary>
    /// The status of a TFM computation zone.
    /// </summary>
    public enum ZoneStatusType
    {
        /// <summary>
        /// The zone is computed.
        /// </summary>
        Ok,

        /// <summary>
        /// The zone is computed with warnings.
        /// </summary>
        Warning,

        /// <summary>
        /// The zone is to be refined.
        /// </summary>
        SmartScanToRefine,

        /// <summary>
        /// The zone is to be computed.
        /// </summary>
        SmartScanToCompute
    }
}
