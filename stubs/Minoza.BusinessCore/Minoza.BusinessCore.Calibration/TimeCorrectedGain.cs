// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;

namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The time corrected gain of a technology: one mode, with its capabilities.
    /// </summary>
    public sealed class TimeCorrectedGain : ITimeCorrectedGain
    {
        /// <summary>
        /// Creates the time corrected gain: 10 ns steps, 40 dB per microsecond at most.
        /// </summary>
        public TimeCorrectedGain()
        {
            Caps = new ITimeCorrectedGainCapabilities[] { new TimeCorrectedGainCapabilities(10e-9, 40e6) };
        }

        /// <inheritdoc/>
        public IReadOnlyList<ITimeCorrectedGainCapabilities> Caps { get; }

        /// <inheritdoc/>
        public ITimeCorrectedGainFactory CreateFactory(ITimeCorrectedGainCapabilities capabilities)
        {
            return new TimeCorrectedGainFactory(capabilities);
        }
    }
}
