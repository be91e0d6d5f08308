namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// The kind of echo position a calibration measures.
    /// </summary>
    public enum EchoType
    {
        /// <summary>
        /// The echo position in true depth.
        /// </summary>
        Depth,

        /// <summary>
        /// Same as <see cref="Depth"/>.
        /// </summary>
        Thickness = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/>.
        /// </summary>
        PulseEchoTrue = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/>.
        /// </summary>
        First = Depth,

        /// <summary>
        /// Same as <see cref="Depth"/>.
        /// </summary>
        Object = Depth,

        /// <summary>
        /// The echo position along the sound path.
        /// </summary>
        SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        PulseEchoHalfPath = SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Rf = SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Full = SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Radiated = SoundPath,

        /// <summary>
        /// Same as <see cref="SoundPath"/>.
        /// </summary>
        Wall = SoundPath
    }
}
