namespace Minoza.Model.UltrasoundTechnology
{
    /// <summary>
    /// The kind of connector a probe assembly is plugged on.
    /// </summary>
    public enum ConnectorType
    {
        /// <summary>
        /// A phased array connector.
        /// </summary>
        PhasedArray,

        /// <summary>
        /// Same as <see cref="PhasedArray"/>.
        /// </summary>
        MultiElement = PhasedArray,

        /// <summary>
        /// A conventional (single element) connector.
        /// </summary>
        Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        SingleElement = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>: ProbeAssembly makes its pitch-catch assembly from the conventional probes of
        /// the pulser and the receiver, and only the conventional connectors have a receiver.
        /// </summary>
        Phasedarray = Conventional
    }
}
