namespace Minoza.Model.Probe
{
    /// <summary>
    /// The kinds of wedges; each is compatible with some probe configuration types and has an unknown wedge for each of them, except <see cref="PAUWav"/>.
    /// </summary>
    public enum WedgeConfigurationType
    {
        /// <summary>
        /// A conventional contact wedge.
        /// </summary>
        ContactSegmented,

        /// <summary>
        /// A phased array wedge, single or dual.
        /// </summary>
        PhasedArray,

        /// <summary>
        /// A phased array ultrasound waveform wedge; it has no unknown wedge.
        /// </summary>
        PAUWav
    }
}
