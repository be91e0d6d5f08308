// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Conventional;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// The adapter configured on a phased array connector: the phased array and conventional connectors it gives.
    /// </summary>
    public sealed class PhasedArrayAdapter
    {
        internal PhasedArrayAdapter(IPhasedArrayAdapterInformation information, IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> phasedArrayConnectors,
            IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> conventionalConnectors)
        {
            Information = information;
            PhasedArrayConnectors = phasedArrayConnectors;
            ConventionalConnectors = conventionalConnectors;
        }

        /// <summary>
        /// Information on the adapter.
        /// </summary>
        public IPhasedArrayAdapterInformation Information { get; }

        /// <summary>
        /// The phased array connectors the adapter gives.
        /// </summary>
        public IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> PhasedArrayConnectors { get; }

        /// <summary>
        /// The conventional connectors the adapter gives (conventional probes on the phased array connector).
        /// </summary>
        public IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> ConventionalConnectors { get; }
    }
}
