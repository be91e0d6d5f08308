// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore
{
    /// <summary>
    /// The type of data a pipeline configuration produces.
    /// </summary>
    public enum DataType
    {
        /// <summary>Amplitudes.</summary>
        Amplitude,

        /// <summary>Positions (times of flight).</summary>
        Position,

        /// <summary>Pulses.</summary>
        Pulse
    }
}
