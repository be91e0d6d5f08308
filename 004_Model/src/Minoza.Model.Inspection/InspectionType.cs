namespace Minoza.Model.Inspection
{
    /// <summary>
    /// How the probe moves over the part during an inspection.
    /// </summary>
    public enum InspectionType
    {
        /// <summary>
        /// Along one line (manual inspection): the index does not move.
        /// </summary>
        Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        Manual = Linear,

        /// <summary>
        /// Same as <see cref="Linear"/>.
        /// </summary>
        Line = Linear,

        /// <summary>
        /// Over the surface, scan and index (encoded inspection).
        /// </summary>
        Raster,

        /// <summary>
        /// Same as <see cref="Raster"/>.
        /// </summary>
        Encoded = Raster,

        /// <summary>
        /// Same as <see cref="Raster"/>.
        /// </summary>
        Index_2D = Raster,

        /// <summary>
        /// Same as <see cref="Raster"/>.
        /// </summary>
        MultiTrack = Raster,

        /// <summary>
        /// Same as <see cref="Raster"/>.
        /// </summary>
        Index = Raster
    }
}
