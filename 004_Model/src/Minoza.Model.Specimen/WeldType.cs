namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The kinds of weld bevels.
    /// </summary>
    public enum WeldType
    {
        /// <summary>
        /// A single V (simple) bevel.
        /// </summary>
        VShape,

        /// <summary>
        /// Same as <see cref="VShape"/>.
        /// </summary>
        SIMPLE = VShape,

        /// <summary>
        /// A double V (limited accessibility) bevel.
        /// </summary>
        XShape,

        /// <summary>
        /// Same as <see cref="XShape"/>.
        /// </summary>
        LIMITED_ACCESSIBILITY = XShape
    }
}
