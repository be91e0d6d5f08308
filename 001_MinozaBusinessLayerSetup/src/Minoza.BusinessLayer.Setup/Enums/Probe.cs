using System.Linq;

namespace Minoza.BusinessCore.Setup.Enums
{    
    /// <summary>
    /// If a nozzle has elements in opposite directions, this defines the positive direction of the probe. Normal : probe connector is anchored at the inside surface of the weld. Reverse : probe connector is anchored at the outside surface of the weld.
    /// </summary>
    public enum ProbeOrientation
    {
        /// <summary>
        /// Normal
        /// </summary>        
        Normal = 0,
        /// <summary>
        /// Reverse
        /// </summary>        
        Reverse = 1
    }

    /// <summary>
    /// Ultrasonic probe polarity
    /// </summary>
    public enum Polarity
    {
        /// <summary>
        /// Normal probe polarity
        /// </summary>
        Normal,

        /// <summary>
        /// Reverse probe polarity
        /// </summary>
        Inverse
    }

    /// <summary>
    /// Ultrasonic pulse-echo rectification types
    /// </summary>
    public enum RectificationType
    {
        /// <summary>
        /// Unrectified RF view
        /// </summary>
        NoRectification = 0,

        /// <summary>
        /// Actual data is above zero
        /// </summary>
        PositiveHalfWave = 1,

        /// <summary>
        /// Actual data is below zero
        /// </summary>
        NegativeHalfWave = 2,

        /// <summary>
        /// Absolute value of full wave
        /// </summary>
        Absolute = 3
    }

    /// <summary>
    /// Pulse Width types
    /// </summary>
    public enum PulseWidthType
    {
        /// <summary>
        /// Custom user-defined pulse width
        /// </summary>
        Custom,

        /// <summary>
        /// Pulse width computed from frequency and bandwidth and pulse width multiplier
        /// </summary>
        Auto
    }

    /// <summary>
    /// Sum gain calibration mode
    /// </summary>
    public enum SumGainMode
    {
        /// <summary>
        /// Manual
        /// </summary>
        Custom,

        /// <summary>
        /// Same as Custom. It has the same behaviour internally.
        /// This mode is there to identify the settings created through PodScan
        /// or through manual routine.
        /// </summary>
        Auto
    }

    /// <summary>
    /// Ultrasonic wave types
    /// </summary>
    public enum WaveType
    {
        /// <summary>
        /// Shear wave
        /// </summary>
        Shear = 0,

        /// <summary>
        /// Longitudinal wave
        /// </summary>
        Longitudinal = 1
    }
}
