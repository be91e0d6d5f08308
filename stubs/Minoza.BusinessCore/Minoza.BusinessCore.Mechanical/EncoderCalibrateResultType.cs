// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The outcome of an encoder calibration computation.
    /// </summary>
    public enum EncoderCalibrateResultType
    {
        /// <summary>
        /// The resolution and polarity were found.
        /// </summary>
        Success,

        /// <summary>
        /// The resolution found is below the minimum resolution.
        /// </summary>
        MinimumResolutionExceeded,

        /// <summary>
        /// The resolution found is above the maximum resolution.
        /// </summary>
        MaximumResolutionExceeded,

        /// <summary>
        /// The target position is too close to zero for any resolution.
        /// </summary>
        TargetPositionExceedMaximumResolution,

        /// <summary>
        /// The target position is not beyond the start position.
        /// </summary>
        TargetPositionInferiorThanCurrentPosition
    }
}
