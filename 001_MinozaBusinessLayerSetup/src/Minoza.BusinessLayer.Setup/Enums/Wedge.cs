namespace Minoza.BusinessCore.Setup.Enums
{
    /// <summary>
    /// Follows legacy Omni definition, so that the transition is seamless
    /// </summary>
    public enum WeldType
    {
        /// <summary>
        /// V Shape or ID Shape
        /// </summary>
        VShape = 0,

        /// <summary>
        ///  U Shape or OD shape
        /// </summary>
        UShape = 1,
    }

    /// <summary>
    /// Weld symmetry
    /// </summary>
    public enum WeldSymmetry
    {
        /// <summary>
        /// Symmetrical layout (same number of elements on each side of the weld centre line)
        /// </summary>
        Symmetric,

        /// <summary>
        /// Non-symmetrical layout with left-most side having more elements
        /// </summary>
        StraightLeft,

        /// <summary>
        /// Non-symmetrical layout with right-most side having more elements
        /// </summary>
        StraightRight
    }
}
