namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// How ultrasound positions along the beam are displayed: true depth, half path (sound path) or full path.
    /// </summary>
    public enum UltrasoundCorrectionType
    {
        /// <summary>
        /// In true depth, corrected by the refracted angle.
        /// </summary>
        TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        None = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        True = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Depth = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Corrected = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Disabled = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        SingleElement = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        FixedTrueDepth = TrueDepth,


        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        CorrectedPathBeamInColumnSpecimenModel313232 = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        DEPTH_CORRECTION = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        AngleCorrection = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        RefractedAngle = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        MetalTravel = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Surface = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Skip = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        Amplitude = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        NONE = TrueDepth,

        /// <summary>
        /// Same as <see cref="TrueDepth"/>.
        /// </summary>
        MATERIAL = TrueDepth,

        /// <summary>
        /// Along the half sound path.
        /// </summary>
        HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        SoundPath = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        Uncorrected = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        UncorrectedPath = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        PathDependant = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        RelativeUnitTime = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        WaterPath = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        Velocity = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        Isonified = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        CentralPoint = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        PathCorrection = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        PhasedArray = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        Dgs = HalfPath,

        /// <summary>
        /// Same as <see cref="HalfPath"/>.
        /// </summary>
        SOUND_PATH = HalfPath,

        /// <summary>
        /// Along the full sound path (go and return), in ultrasound units.
        /// </summary>
        FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/>.
        /// </summary>
        Ultrasound = FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/>.
        /// </summary>
        EquivalentSteel = FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/>.
        /// </summary>
        VelocityPlusRefraction = FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/>.
        /// </summary>
        Mixed = FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/>.
        /// </summary>
        POSITION_INTERNALY_CORRECTED = FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/>.
        /// </summary>
        TransducerDelay = FullPath,

        /// <summary>
        /// Same as <see cref="FullPath"/> (the correction a gate shows the full path of the wave in).
        /// </summary>
        WaveTravelDistanceCorrectionApplied = FullPath
    }
}
