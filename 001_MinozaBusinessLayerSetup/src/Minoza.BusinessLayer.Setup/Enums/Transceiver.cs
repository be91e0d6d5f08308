namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Transducer configuration modes
    /// </summary>
    public enum TransceiverMode
    {
        /// <summary>
        /// Pulse-echo inspection with transducer configuration
        /// </summary>
        PulseEcho,

        /// <summary>
        /// Start this second channel's gate when the first channel's gate triggers
        /// </summary>
        PitchCatch,

        /// <summary>
        /// Separate Tx and Rx probes opposite each other
        /// </summary>
        ThroughTransmission,
    }
}
