namespace Minoza.Model.DigitalInput
{
    /// <summary>
    /// The commands a digital input can trigger; the custom ones carry the number of their slot.
    /// </summary>
    public enum DigitalInputCommand
    {
        /// <summary>
        /// Freezes the display on a trigger.
        /// </summary>
        TriggerFreeze,

        /// <summary>
        /// Freezes the gate value outputs.
        /// </summary>
        FreezeGateValues,

        /// <summary>
        /// Releases the gate value outputs.
        /// </summary>
        UnfreezeGateValues,

        /// <summary>
        /// Synchronizes the beamforming.
        /// </summary>
        SynchroBeamform,

        /// <summary>
        /// Moves the scanner fast forward.
        /// </summary>
        FastForward,

        /// <summary>
        /// Moves the scanner fast backward.
        /// </summary>
        FastReverse,

        /// <summary>
        /// The custom command of slot 8.
        /// </summary>
        Custom08 = 8,

        /// <summary>
        /// Same as <see cref="Custom08"/>.
        /// </summary>
        Freeze = Custom08,

        /// <summary>
        /// The custom command of slot 9.
        /// </summary>
        Custom09 = 9,

        /// <summary>
        /// Same as <see cref="Custom09"/>.
        /// </summary>
        RangeRight = Custom09,

        /// <summary>
        /// The custom command of slot 10.
        /// </summary>
        Custom10 = 10,

        /// <summary>
        /// Same as <see cref="Custom10"/>.
        /// </summary>
        RangeLeft = Custom10
    }
}
