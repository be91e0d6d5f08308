using BusinessSetupHistory.V1_0R37.Setup.Enums;

namespace BusinessSetupHistory.V1_0R37.Setup
{
    /// <summary>
    /// A gate of a group of the business setup of version 1.0R37.
    /// </summary>
    public class GateSetup
    {
        /// <summary>
        /// Gets or sets the identifier of the gate (A 0, B 1, I 2).
        /// </summary>
        public uint Identifier { get; set; }

        /// <summary>
        /// Gets or sets the event the gate measures on.
        /// </summary>
        public GateEventType EventType { get; set; }

        /// <summary>
        /// Gets or sets the peak the gate takes.
        /// </summary>
        public GatePeakType PeakType { get; set; }

        /// <summary>
        /// Gets or sets the edge of the signal the gate detects.
        /// </summary>
        public GateSignalPolarity SignalPolarity { get; set; }

        /// <summary>
        /// Gets or sets what the gate follows.
        /// </summary>
        public GateConfigurationType ConfigurationType { get; set; }
    }
}
