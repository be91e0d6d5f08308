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
    }
}
