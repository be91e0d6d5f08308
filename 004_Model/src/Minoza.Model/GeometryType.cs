namespace Minoza.Model
{
    /// <summary>
    /// A geometry that is flat or curved: of a gate in depth (true depth, a chord) or along the sound path (an arc), of a transducer element (rectangular or round).
    /// </summary>
    public enum GeometryType
    {
        /// <summary>
        /// Flat: along the true depth, a chord; a rectangular element.
        /// </summary>
        Flat,

        /// <summary>
        /// Same as <see cref="Flat"/>.
        /// </summary>
        TrueDepth = Flat,

        /// <summary>
        /// Same as <see cref="Flat"/>.
        /// </summary>
        TRL = Flat,

        /// <summary>
        /// Same as <see cref="Flat"/>.
        /// </summary>
        rectangular = Flat,

        /// <summary>
        /// Curved: along the sound path, an arc; a round element.
        /// </summary>
        Curved,

        /// <summary>
        /// Same as <see cref="Curved"/>.
        /// </summary>
        SoundPath = Curved,

        /// <summary>
        /// Same as <see cref="Curved"/>.
        /// </summary>
        PathLength = Curved,

        /// <summary>
        /// Same as <see cref="Curved"/>.
        /// </summary>
        IRL = Curved,

        /// <summary>
        /// Same as <see cref="Curved"/>.
        /// </summary>
        round = Curved
    }
}
