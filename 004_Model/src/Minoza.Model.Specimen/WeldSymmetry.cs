namespace Minoza.Model.Specimen
{
    /// <summary>
    /// How the two sides of a weld relate.
    /// </summary>
    public enum WeldSymmetry
    {
        /// <summary>
        /// Both sides are the same.
        /// </summary>
        Symmetric,

        /// <summary>
        /// The left side is straight.
        /// </summary>
        StraightLeft,

        /// <summary>
        /// The right side is straight.
        /// </summary>
        StraightRight
    }
}
