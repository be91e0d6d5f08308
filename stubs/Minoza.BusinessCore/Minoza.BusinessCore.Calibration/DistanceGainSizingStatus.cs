// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The outcome of a distance gain sizing computation.
    /// </summary>
    public enum DistanceGainSizingStatus
    {
        /// <summary>
        /// The curve was computed.
        /// </summary>
        Success,

        /// <summary>
        /// The inputs do not allow a curve.
        /// </summary>
        InvalidInput,

        /// <summary>
        /// The curve needs more gain than the group allows.
        /// </summary>
        GainMaximumExceeded
    }
}
