using BaseUtil.Net.Collections;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology.SingleElement
{
    /// <summary>
    /// The conventional connectors of the instrument.
    /// </summary>
    public interface ISingleElementConnector
    {
        /// <summary>
        /// Gets the probe assemblies.
        /// </summary>
        IObservableReadOnlyList<IProbeAssembly> ProbeAssemblies { get; }

        /// <summary>
        /// Adds a probe assembly on the next free connector, with its default group.
        /// </summary>
        IProbeAssembly AddProbeAssembly();
    }
}
