namespace Minoza.Model.UltrasoundTechnology.Gate
{
    /// <summary>
    /// Identifies a gate of a group; the value is the business gate identifier.
    /// </summary>
    public enum GateID
    {
        /// <summary>
        /// The interface gate I, which can synchronize the A-scan and the other gates.
        /// </summary>
        GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        GateIDI = GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        Gate_I = GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        IGate = GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        Gate0 = GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        Source = GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        InitialPulse = GateI,

        /// <summary>
        /// Same as <see cref="GateI"/>.
        /// </summary>
        Second = GateI,

        /// <summary>
        /// The gate A.
        /// </summary>
        GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        Gate1 = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        GateIDA = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        Gate_A = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>: the calibration model names its first measuring gate so (the gate I, of identifier 0, is
        /// not among the gates it enables; its calibrations measure in the gate A).
        /// </summary>
        I = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        AGate = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        One = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        First = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        GateOne = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        SynchronisationGate = GateA,

        /// <summary>
        /// Same as <see cref="GateA"/>.
        /// </summary>
        ENVELOPE = GateA,

        /// <summary>
        /// The gate B.
        /// </summary>
        GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        Gate2 = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        GateIDB = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        Gate_B = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        BGate = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        GateTwo = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        RefGate = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>.
        /// </summary>
        ThirdEchoGate = GateB,

        /// <summary>
        /// Same as <see cref="GateB"/>: the calibration model names its second measuring gate so (the velocity calibration it enables
        /// "I" and "A" for measures in the gates of identifiers 1 and 2).
        /// </summary>
        A = GateB
    }
}
