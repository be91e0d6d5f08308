namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The kind of beam formation of a group (conventional, linear, sectorial, compound, TFM, ...).
    /// </summary>
    public enum FormationType
    {
        /// <summary>
        /// A single conventional beam.
        /// </summary>
        Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        ConventionalUltrasound = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        Contact = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        TOFD = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        TOFDByBeam = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        PhasedArrayConventional = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        GO = Conventional,

        /// <summary>
        /// A linear phased array scan.
        /// </summary>
        Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        Linear0 = Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        Virtual = Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        VTMultiElementGenerator = Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        ConventionalRectilinearArray = Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        ZeroDegreeLinearFocusing = Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        Center = Linear,

        /// <summary>
        /// A sectorial phased array scan.
        /// </summary>
        Sectorial,

        /// <summary>
        /// Same as <see cref="Sectorial"/>.
        /// </summary>
        SectorialScan = Sectorial,

        /// <summary>
        /// Same as <see cref="Sectorial"/>.
        /// </summary>
        SectorialConventional = Sectorial,

        /// <summary>
        /// Same as <see cref="Sectorial"/>.
        /// </summary>
        ConventionalCircumferentialArray = Sectorial,

        /// <summary>
        /// Same as <see cref="Sectorial"/>.
        /// </summary>
        HalfPath = Sectorial,

        /// <summary>
        /// Same as <see cref="Sectorial"/>.
        /// </summary>
        TX_RX_HALF_V = Sectorial,

        /// <summary>
        /// A compound (linear and sectorial) phased array scan.
        /// </summary>
        Compound,

        /// <summary>
        /// Same as <see cref="Compound"/>.
        /// </summary>
        MultiElementCompound = Compound,

        /// <summary>
        /// Same as <see cref="Compound"/>.
        /// </summary>
        ConventionalWedgeArray = Compound,

        /// <summary>
        /// Same as <see cref="Compound"/>.
        /// </summary>
        V_PATH = Compound,

        /// <summary>
        /// Beams from a custom focal law file.
        /// </summary>
        Custom,

        /// <summary>
        /// Same as <see cref="Custom"/>.
        /// </summary>
        CustomLaw = Custom,

        /// <summary>
        /// Same as <see cref="Custom"/>.
        /// </summary>
        FixedPhasedArray = Custom,

        /// <summary>
        /// Same as <see cref="Custom"/>.
        /// </summary>
        FiveWtPhasedArrayUtForMpa = Custom,

        /// <summary>
        /// Same as <see cref="Custom"/>.
        /// </summary>
        None = Custom,

        /// <summary>
        /// Same as <see cref="Custom"/>.
        /// </summary>
        HALF_SKIP = Custom,

        /// <summary>
        /// Total focusing method over full matrix capture.
        /// </summary>
        TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Scan = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Tfm = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        TotalFocalingMethod = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        FMC = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        FMCTFM = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        FMCShotCut = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Depth = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Zone = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        PhasedArrayBeam = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        Invalid = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        GroupTransparent = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        PathPlanning = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/> (the formation Groups makes a full matrix capture group for).
        /// </summary>
        DualLinear = TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/> (the formation without gates).
        /// </summary>
        Single = TotalFocusingMethod,

        /// <summary>
        /// A linear scan used to check the coupling (pitch and catch).
        /// </summary>
        CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        COUPLING_CHECK = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        TandemLinear = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        Helical = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        TemporallyLinear = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        TopWedgeLinear = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        VTMultiElementGeneratorHalfMatrix = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        LinearCompound = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        Detection = CouplingCheck,

        /// <summary>
        /// Same as <see cref="CouplingCheck"/>.
        /// </summary>
        Secondary = CouplingCheck,

        /// <summary>
        /// A linear phased array scan at zero degree with overlap (one group, probe flat on the part: corrosion).
        /// </summary>
        LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/>.
        /// </summary>
        ZeroWithOverlap = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/>.
        /// </summary>
        Matrix = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/>.
        /// </summary>
        TemporallyAndSpatiallyLinear = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/>.
        /// </summary>
        RasterScan = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/>.
        /// </summary>
        VTMultiElementGeneratorMask = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/>.
        /// </summary>
        LinearComb = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/> (the zero degree formation the C-scan tells from a conventional one).
        /// </summary>
        Conventional0 = LinearScan,

        /// <summary>
        /// Same as <see cref="LinearScan"/> (the formation a group gives the linear at zero degree defaults).
        /// </summary>
        Tofd = LinearScan,

        /// <summary>
        /// No formation: a group can't be changed to it.
        /// </summary>
        NoModification
    }
}
