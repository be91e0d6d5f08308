namespace Minoza.Model.Setup.Enums
{
    /// <summary>
    /// The commands a digital input triggers (saved form of the model's DigitalInput.DigitalInputCommand).
    /// </summary>
    public enum DigitalInputCommand
    {
        /// <summary>Trigger Freeze.</summary>
        TriggerFreeze,

        /// <summary>Freeze Gate Values.</summary>
        FreezeGateValues,

        /// <summary>Unfreeze Gate Values.</summary>
        UnfreezeGateValues,

        /// <summary>Synchro Beamform.</summary>
        SynchroBeamform,

        /// <summary>Fast Forward.</summary>
        FastForward,

        /// <summary>Fast Reverse.</summary>
        FastReverse,

        /// <summary>Custom command 8.</summary>
        Custom08 = 8,

        /// <summary>Custom command 9.</summary>
        Custom09 = 9,

        /// <summary>Custom command 10.</summary>
        Custom10 = 10
    }
}
