// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
namespace Minoza.BusinessCore.Calibration
{
    /// <summary>
    /// The reference reflector of a distance gain sizing calibration.
    /// </summary>
    public enum DistanceGainSizingReflectorType
    {
        /// <summary>
        /// A flat bottom hole.
        /// </summary>
        FlatBottomHole,

        /// <summary>
        /// A flat bottom hole (Flachbodenbohrung, same as <see cref="FlatBottomHole"/>).
        /// </summary>
        FND = FlatBottomHole,

        /// <summary>
        /// A side drilled hole.
        /// </summary>
        SideDrilledHole,

        /// <summary>
        /// A side drilled hole (same as <see cref="SideDrilledHole"/>).
        /// </summary>
        SDH = SideDrilledHole,

        /// <summary>
        /// A notch on the outer surface.
        /// </summary>
        ExteriorNotch,

        /// <summary>
        /// A notch on the inner surface.
        /// </summary>
        InteriorNotch,

        /// <summary>
        /// A generic reflector.
        /// </summary>
        Generic
    }
}
