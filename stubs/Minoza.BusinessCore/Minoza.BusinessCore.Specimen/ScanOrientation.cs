// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Specimen
{
    /// <summary>
    /// The direction the probe scans a round part.
    /// </summary>
    public enum ScanOrientation
    {
        /// <summary>
        /// Along the axis of the part.
        /// </summary>
        Axial,

        /// <summary>
        /// Around the part.
        /// </summary>
        Circumferential,

        /// <summary>
        /// Around the part, the index cross-section being flat (same as <see cref="Circumferential"/>).
        /// </summary>
        Radial = Circumferential,

        /// <summary>
        /// From the inner surface of a pipe.
        /// </summary>
        INTERNAL
    }
}
