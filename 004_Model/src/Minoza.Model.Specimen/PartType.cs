namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The kinds of inspected parts.
    /// </summary>
    public enum PartType
    {
        /// <summary>
        /// A plate.
        /// </summary>
        Plate,

        /// <summary>
        /// Same as <see cref="Plate"/>.
        /// </summary>
        plate = Plate,

        /// <summary>
        /// A pipe.
        /// </summary>
        Pipe,

        /// <summary>
        /// Same as <see cref="Pipe"/>.
        /// </summary>
        Tube = Pipe,

        /// <summary>
        /// Same as <see cref="Pipe"/>.
        /// </summary>
        pipe = Pipe,

        /// <summary>
        /// A solid bar: it has no wall thickness and no weld.
        /// </summary>
        Bar,

        /// <summary>
        /// Same as <see cref="Bar"/>.
        /// </summary>
        Track = Bar,

        /// <summary>
        /// Same as <see cref="Bar"/>.
        /// </summary>
        DEEP = Bar,

        /// <summary>
        /// Same as <see cref="Bar"/>.
        /// </summary>
        Straight = Bar,

        /// <summary>
        /// Same as <see cref="Bar"/>.
        /// </summary>
        bar = Bar
    }
}
