// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using BaseUtil.Net.Value;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The inputs of a compensation gain computation.
    /// </summary>
    public interface ICompensationGainInputs
    {
        /// <summary>
        /// The gain compensating the difference between the calibration block and the part, in decibels.
        /// </summary>
        IBoundedValue<double> CompensationGain { get; }
    }
}
