using BaseUtil.Net.Collections;
using Minoza.Model.Probe;

namespace Minoza.Model.UltrasoundTechnology.MultiElement
{
    /// <summary>
    /// The phased array connectors of the instrument.
    /// </summary>
    public interface IMultiElementConnector
    {
        /// <summary>
        /// Gets the probe assemblies.
        /// </summary>
        IObservableReadOnlyList<IProbeAssembly> ProbeAssemblies { get; }

        /// <summary>
        /// Adds a probe assembly on the connector.
        /// </summary>
        IProbeAssembly AddProbeAssembly();
    }
}
