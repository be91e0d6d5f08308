// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// How the transducers pulse and receive.
    /// </summary>
    public enum TransceiverMode
    {
        /// <summary>The same transducer pulses and receives.</summary>
        PulseEcho,

        /// <summary>One transducer pulses, another receives.</summary>
        PitchCatch
    }
}
