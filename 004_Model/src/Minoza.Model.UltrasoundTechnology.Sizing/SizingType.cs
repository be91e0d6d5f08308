namespace Minoza.Model.UltrasoundTechnology.Sizing
{
    /// <summary>
    /// The kind of sizing curve of a group.
    /// </summary>
    public enum SizingType
    {
        /// <summary>
        /// No sizing curve.
        /// </summary>
        None,

        /// <summary>
        /// Distance amplitude correction curve.
        /// </summary>
        Dac,

        /// <summary>
        /// Same as <see cref="Dac"/>.
        /// </summary>
        DAC = Dac,

        /// <summary>
        /// Same as <see cref="Dac"/>.
        /// </summary>
        Curve = Dac,

        /// <summary>
        /// Time corrected gain curve.
        /// </summary>
        Tcg,

        /// <summary>
        /// Same as <see cref="Tcg"/>.
        /// </summary>
        TCG = Tcg,

        /// <summary>
        /// Same as <see cref="Tcg"/>.
        /// </summary>
        Ascan = Tcg,

        /// <summary>
        /// Distance gain size curve.
        /// </summary>
        Dgs,

        /// <summary>
        /// Same as <see cref="Dgs"/>.
        /// </summary>
        DGS = Dgs
    }
}
