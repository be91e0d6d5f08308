// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The outcome of adding time corrected gain points from envelopes.
    /// </summary>
    public enum TimeCorrectedGainAddPointStatus
    {
        /// <summary>
        /// Points were added.
        /// </summary>
        Success,

        /// <summary>
        /// No echo was detected in the envelopes.
        /// </summary>
        EchoNotDetected
    }
}
