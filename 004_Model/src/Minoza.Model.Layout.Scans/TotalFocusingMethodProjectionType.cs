namespace Minoza.Model.Layout.Scans
{
    /// <summary>
    /// How a total focusing method scan projects the volume on its plane.
    /// </summary>
    public enum TotalFocusingMethodProjectionType
    {
        /// <summary>
        /// No projection.
        /// </summary>
        None,

        /// <summary>
        /// Projection seen from the top.
        /// </summary>
        Top,

        /// <summary>
        /// Projection seen from the side.
        /// </summary>
        Side,

        /// <summary>
        /// Projection seen from the end.
        /// </summary>
        End,

        /// <summary>
        /// Projection of the deepest values.
        /// </summary>
        Deepest
    }
}
