namespace Minoza.Model.Probe
{
    /// <summary>
    /// What a probe key designates in the probe databases.
    /// </summary>
    public enum ProbeKeyType
    {
        /// <summary>
        /// A transducer, with its integrated wedge if it has one.
        /// </summary>
        Probe,

        /// <summary>
        /// Same as <see cref="Probe"/>.
        /// </summary>
        Transducer = Probe,

        /// <summary>
        /// A wedge alone.
        /// </summary>
        Wedge,

        /// <summary>
        /// Same as <see cref="Wedge"/>.
        /// </summary>
        DualElementTransducer = Wedge
    }
}
