namespace Minoza.Model.Specimen
{
    /// <summary>
    /// The direction the probe scans a pipe or a bar.
    /// </summary>
    public enum ScanOrientation
    {
        /// <summary>
        /// Along the axis.
        /// </summary>
        Axial,

        /// <summary>
        /// Around the axis.
        /// </summary>
        Circumferential,

        /// <summary>
        /// Same as <see cref="Circumferential"/>.
        /// </summary>
        Radial = Circumferential,

        /// <summary>
        /// Same as <see cref="Circumferential"/>.
        /// </summary>
        Sector = Circumferential
    }
}
