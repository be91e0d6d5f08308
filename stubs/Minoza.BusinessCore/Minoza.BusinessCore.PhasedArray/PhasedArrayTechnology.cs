// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.FocalLaws;
using Minoza.BusinessCore.Specimen;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ConnectorType = Minoza.Model.UltrasoundTechnology.ConnectorType;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// The phased array technology: one phased array connector of 64 elements whose adapter gives it and a second phased
    /// array connector (the model puts one probe assembly on each) and a conventional connector on its elements, and the
    /// focal law generation of its groups.
    /// </summary>
    public sealed class PhasedArrayTechnology : IPhasedArrayTechnology
    {
        /// <summary>
        /// Number of elements of the phased array connector.
        /// </summary>
        public const uint ElementQuantity = 64;

        private readonly Dictionary<ConnectorIdentifier, IPhasedArrayConnector> _connectors;

        /// <summary>
        /// Creates the technology with the time corrected gain of its groups and the specimen their beams go into.
        /// </summary>
        public PhasedArrayTechnology(ITimeCorrectedGain timeCorrectedGain, ISpecimen specimen)
        {
            TimeCorrectedGain = timeCorrectedGain;
            var phasedArrayIdentifier = new ConnectorIdentifier(1, "PA", ConnectorType.PhasedArray);
            var conventionalIdentifier = new ConnectorIdentifier(2, "PA-UT", ConnectorType.Conventional);
            var mainConnector = new PhasedArrayConnector(phasedArrayIdentifier, ElementQuantity);
            mainConnector.AddPhasedArrayConnector(new PhasedArrayConnector(new ConnectorIdentifier(5, "PA2", ConnectorType.PhasedArray), ElementQuantity));
            mainConnector.AddConventionalConnector(new ConventionalConnector(conventionalIdentifier, 1, 1, 1, ElementQuantity, true, mainConnector.PulserVoltage));
            _connectors = new Dictionary<ConnectorIdentifier, IPhasedArrayConnector> { { phasedArrayIdentifier, mainConnector } };
            DefaultBeamParametersFactory = new BeamGenerationParametersFactory(specimen);
            GroupBeamParametersFactory = new ContextGroupBeamGenerationParametersFactory(specimen, ConventionalProbeOf);
        }

        /// <summary>
        /// The phased array connectors of the instrument.
        /// </summary>
        public IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> Connectors => _connectors;

        /// <summary>
        /// The time corrected gain of the phased array groups.
        /// </summary>
        public ITimeCorrectedGain TimeCorrectedGain { get; }

        /// <summary>
        /// Generates the focal laws of a group.
        /// </summary>
        public IBeamGenerator BeamGenerator { get; } = new BeamGenerator();

        /// <summary>
        /// Creates default beam generation parameters.
        /// </summary>
        public IBeamGenerationParametersFactory DefaultBeamParametersFactory { get; }

        /// <summary>
        /// Creates the beam generation parameters of a group.
        /// </summary>
        public IContextGroupBeamGenerationParametersFactory GroupBeamParametersFactory { get; }

        /// <summary>
        /// The connector of the given identifier, among the phased array connectors the adapter gives (a group may be on any).
        /// </summary>
        public bool TryGetConnector(ConnectorIdentifier identifier, out IPhasedArrayConnector connector)
        {
            return _connectors.Values.First().ConfiguredAdapter.Value.PhasedArrayConnectors.TryGetValue(identifier, out connector);
        }

        private IConventionalProbe ConventionalProbeOf(ConnectorIdentifier identifier)
        {
            IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> conventionalConnectors = _connectors.Values.First().ConfiguredAdapter.Value.ConventionalConnectors;
            IConventionalConnector connector = conventionalConnectors.TryGetValue(identifier, out IConventionalConnector found) ? found : conventionalConnectors.Values.FirstOrDefault();
            return connector?.ConfiguredProbePulser.Value;
        }
    }
}
