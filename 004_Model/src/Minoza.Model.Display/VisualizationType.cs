namespace Minoza.Model.Display
{
    /// <summary>
    /// What the formation visualization draws.
    /// </summary>
    public enum VisualizationType
    {
        /// <summary>
        /// The beams of a phased array or conventional formation.
        /// </summary>
        PhasedArrayConventional,

        /// <summary>
        /// The zones of a total focusing method formation.
        /// </summary>
        TotalFocusingMethod,

        /// <summary>
        /// Same as <see cref="TotalFocusingMethod"/>.
        /// </summary>
        TotalFocusing = TotalFocusingMethod
    }
}
