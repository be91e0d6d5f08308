namespace Minoza.Model.Probe
{
    /// <summary>
    /// Creates probes and wedges.
    /// </summary>
    public interface IProbeFactory
    {
        /// <summary>
        /// Creates an editable copy of a probe or wedge.
        /// </summary>
        IProbeData CreateEditable(IProbeData other);

        /// <summary>
        /// Creates a read only copy of a probe or wedge.
        /// </summary>
        IProbeData CreateImmutable(IProbeData other);

        /// <summary>
        /// Creates the contact wedge of a kind of elements.
        /// </summary>
        IProbeData CreateContactWedge(ProbeElementType type);

        /// <summary>
        /// Creates the unknown wedge of a probe configuration.
        /// </summary>
        IProbeData CreateUnknownWedge(ProbeConfigurationType probeConfigurationType);

        /// <summary>
        /// Creates the unknown probe of a probe configuration.
        /// </summary>
        IProbeData CreateUnknownProbe(ProbeConfigurationType probeConfigurationType);
    }
}
