namespace Minoza.Model.Probe
{
    /// <summary>
    /// The kind of elements of a probe.
    /// </summary>
    public enum ProbeElementType
    {
        /// <summary>
        /// Not known (an unknown probe or wedge not yet configured).
        /// </summary>
        None,

        /// <summary>
        /// A conventional (single element) probe or wedge.
        /// </summary>
        Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        SingleElement = Conventional,

        /// <summary>
        /// Same as <see cref="Conventional"/>.
        /// </summary>
        Single = Conventional,

        /// <summary>
        /// A phased array (multi-element) probe or wedge.
        /// </summary>
        MultiElement,

        /// <summary>
        /// Same as <see cref="MultiElement"/>.
        /// </summary>
        PhasedArray = MultiElement,

        /// <summary>
        /// Same as <see cref="MultiElement"/>.
        /// </summary>
        Dual = MultiElement
    }
}
