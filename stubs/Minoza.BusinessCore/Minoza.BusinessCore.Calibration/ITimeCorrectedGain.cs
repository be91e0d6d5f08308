// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The time corrected gain of a technology.
    /// </summary>
    public interface ITimeCorrectedGain
    {
        /// <summary>
        /// The capabilities of the instrument, one per time corrected gain mode.
        /// </summary>
        IReadOnlyList<ITimeCorrectedGainCapabilities> Caps { get; }

        /// <summary>
        /// Creates the factory of curves and editors for <paramref name="capabilities"/>.
        /// </summary>
        ITimeCorrectedGainFactory CreateFactory(ITimeCorrectedGainCapabilities capabilities);
    }
}
