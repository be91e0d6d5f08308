namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The ultrasound technology of a group.
    /// </summary>
    public enum Technology
    {
        /// <summary>
        /// Conventional (single element) ultrasound.
        /// </summary>
        Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        Ut = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        UltraSonic = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        UltrasoundConventional = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        ConventionalUltrasonic = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        SingleElement = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        GroupTechnologyUT = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        Ultrasound = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        PulseEcho_Shot = Conventional,

        /// <summary>
        /// Phased array ultrasound.
        /// </summary>
        PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        Pa = PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        PA = PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        Phased = PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        Phasedarray = PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        MultiElement = PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        GroupTechnologyPA = PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        SinglePhasedArray = PhasedArray,

        /// <summary>
        /// Full matrix capture with total focusing method.
        /// </summary>
        TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        TFM = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/> (the technology of the layouts of the TFM projections: top, side and end views).
        /// </summary>
        NonConventionalGate = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Tfm = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        FMC = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Fmc = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        FMCTFM = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        FullMatrixCapture = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        GroupTechnologyTFM = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Signal = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        UTLink = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Utik384 = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        PHASEDARRAY_RF = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        None = TotalFocusingMethod,

        /// <summary>
        /// Time of flight diffraction (conventional pair of probes).
        /// </summary>
        Tofd
    }
}
