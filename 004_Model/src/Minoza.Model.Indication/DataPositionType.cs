namespace Minoza.Model.Indication
{
    /// <summary>
    /// The positions an indication records besides its readings.
    /// </summary>
    public enum DataPositionType
    {
        /// <summary>
        /// The scan position.
        /// </summary>
        Scan,

        /// <summary>
        /// The index position.
        /// </summary>
        Index,

        /// <summary>
        /// The depth.
        /// </summary>
        Depth,

        /// <summary>
        /// The angle of the beam.
        /// </summary>
        Angle,

        /// <summary>
        /// The virtual probe aperture.
        /// </summary>
        VPA
    }
}
