namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// How the focal point of a phased array formation is defined.
    /// </summary>
    public enum FocusingType
    {
        /// <summary>
        /// At a half path distance.
        /// </summary>
        HalfPath,

        /// <summary>
        /// At a true depth.
        /// </summary>
        TrueDepth,

        /// <summary>
        /// On a projection line.
        /// </summary>
        Projection,

        /// <summary>
        /// On a focal plane.
        /// </summary>
        FocalPlane
    }
}
