// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.FocalLaws;
using Minoza.BusinessCore.ProbeWedge;
using Minoza.BusinessCore.Specimen;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;
using ConnectorType = Minoza.Model.UltrasoundTechnology.ConnectorType;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// The conventional technology: two conventional connectors, P1R1 and P2R2, sharing one pulser voltage.
    /// </summary>
    public sealed class ConventionalTechnology : IConventionalTechnology
    {
        private readonly Dictionary<ConnectorIdentifier, IConventionalConnector> _connectors = new Dictionary<ConnectorIdentifier, IConventionalConnector>();

        /// <summary>
        /// Creates the technology with the time corrected gain of its groups and the specimen their beams go into.
        /// </summary>
        public ConventionalTechnology(ITimeCorrectedGain timeCorrectedGain, ISpecimen specimen)
        {
            TimeCorrectedGain = timeCorrectedGain;
            var pulserVoltage = EquipmentValues.Choice(100.0, "PulserVoltage", 100.0, 200.0, 300.0);
            for (uint index = 1; index <= 2; index++)
            {
                var identifier = new ConnectorIdentifier(index + 2, $"P{index}R{index}", ConnectorType.Conventional);
                _connectors.Add(identifier, new ConventionalConnector(identifier, index, index, index, index, true, pulserVoltage));
            }

            GroupBeamParametersFactory = new ContextGroupBeamGenerationParametersFactory(specimen,
                identifier => _connectors.TryGetValue(identifier, out IConventionalConnector connector) ? connector.ConfiguredProbePulser.Value : null);
        }

        /// <summary>
        /// The conventional connectors of the instrument.
        /// </summary>
        public IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> Connectors => _connectors;

        /// <summary>
        /// The time corrected gain of the conventional groups.
        /// </summary>
        public ITimeCorrectedGain TimeCorrectedGain { get; }

        /// <summary>
        /// Creates the beam generation parameters of a group.
        /// </summary>
        public IContextGroupBeamGenerationParametersFactory GroupBeamParametersFactory { get; }
    }
}
