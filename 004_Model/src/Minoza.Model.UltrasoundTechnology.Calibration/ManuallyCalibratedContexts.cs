namespace Minoza.Model.UltrasoundTechnology.Calibration
{
    /// <summary>
    /// Which contexts of a sensitivity calibration are calibrated by hand.
    /// </summary>
    public enum ManuallyCalibratedContexts
    {
        /// <summary>
        /// All the contexts.
        /// </summary>
        All,

        /// <summary>
        /// Two angles; the others are interpolated.
        /// </summary>
        TwoAngles,

        /// <summary>
        /// Three angles; the others are interpolated.
        /// </summary>
        ThreeAngles
    }
}
