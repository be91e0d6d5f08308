namespace Minoza.Model.Probe
{
    /// <summary>
    /// How the elements of a probe are used: pulse-echo or transmit-separate, conventional or phased array. Every value has an unknown probe and wedge in the special probes, except <see cref="PAUWav"/>.
    /// </summary>
    public enum ProbeConfigurationType
    {
        /// <summary>
        /// A phased array linear probe used in pulse-echo, with a single wedge.
        /// </summary>
        PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        MultiElementStraightBeamOrAngleBeamWedge = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        SingleElement = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        PhasedArray = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        Linear = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        Compact = PitchCatch,

        /// <summary>
        /// Same as <see cref="PitchCatch"/>.
        /// </summary>
        Unknown = PitchCatch,

        /// <summary>
        /// A phased array probe whose transmitting and receiving linear arrays are separate, on a dual wedge.
        /// </summary>
        TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        SingleElementAngleBeamWedge = TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        Phased = TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        MatrixA = TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        FlatInline = TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        TRLFocused = TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        LinearTandem = TransmitSeparateLinear,

        /// <summary>
        /// Same as <see cref="TransmitSeparateLinear"/>.
        /// </summary>
        LinearCoupled = TransmitSeparateLinear,

        /// <summary>
        /// A dual linear phased array probe (corrosion), on a dual wedge.
        /// </summary>
        DualLinear,

        /// <summary>
        /// Same as <see cref="DualLinear"/>.
        /// </summary>
        SingleElementDualAngleBeamWedge = DualLinear,

        /// <summary>
        /// Same as <see cref="DualLinear"/>.
        /// </summary>
        TomographyTx = DualLinear,

        /// <summary>
        /// Same as <see cref="DualLinear"/>.
        /// </summary>
        MatrixL = DualLinear,

        /// <summary>
        /// Same as <see cref="DualLinear"/>.
        /// </summary>
        FlatOutOfPlane = DualLinear,

        /// <summary>
        /// Same as <see cref="DualLinear"/>.
        /// </summary>
        MatrixTandem = DualLinear,

        /// <summary>
        /// Same as <see cref="DualLinear"/>.
        /// </summary>
        MatrixCoupled = DualLinear,

        /// <summary>
        /// A phased array probe with separate segmented transmitting and receiving arrays, on a dual wedge.
        /// </summary>
        TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        SingleElementDualStraightBeamWedge = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        TomographyRx = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        RoofInline = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        Custom = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        HalfSkipFocused = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        HalfSkipUnfocused = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        Line = TransmitSeparateSegmented,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSegmented"/>.
        /// </summary>
        Square = TransmitSeparateSegmented,

        /// <summary>
        /// A conventional single element probe used in pulse-echo.
        /// </summary>
        PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        SingleElementStraightBeamWedge = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        TomographyConv = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Conventional = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Single = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        MonoCrystal = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Pitch = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Contact = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Pulser = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Receiver = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        Wedge = PulseEchoSingleElement,

        /// <summary>
        /// Same as <see cref="PulseEchoSingleElement"/>.
        /// </summary>
        NormalBeamTransducer = PulseEchoSingleElement,

        /// <summary>
        /// A conventional probe whose transmitting and receiving elements are separate (dual element, TOFD, creeping wave).
        /// </summary>
        TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        SingleElementDelay = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        DualConventional = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        Dual = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        NotchedProbeDual = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        Tofd = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        Creep = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        SingleElementEntangledDualElement = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        SingleElementEntangledDualElementAngledWedge = TransmitSeparateSingleElement,

        /// <summary>
        /// Same as <see cref="TransmitSeparateSingleElement"/>.
        /// </summary>
        AngleBeamTransducer = TransmitSeparateSingleElement,

        /// <summary>
        /// A phased array ultrasound waveform probe; it has no unknown probe nor wedge.
        /// </summary>
        PAUWav
    }
}
