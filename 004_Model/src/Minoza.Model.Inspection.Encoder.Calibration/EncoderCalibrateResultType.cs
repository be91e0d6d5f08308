namespace Minoza.Model.Inspection.Encoder.Calibration
{
    /// <summary>
    /// The outcomes of an encoder calibration.
    /// </summary>
    public enum EncoderCalibrateResultType
    {
        /// <summary>
        /// The encoder is calibrated.
        /// </summary>
        Success,

        /// <summary>
        /// The resolution found is below the minimum.
        /// </summary>
        MinimumResolutionExceeded,

        /// <summary>
        /// The resolution found is above the maximum.
        /// </summary>
        MaximumResolutionExceeded
    }
}
