// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.FocalLaws;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.PhasedArray
{
    /// <summary>
    /// The phased array technology of the engine: its connectors, its time corrected gain and its focal law generation.
    /// </summary>
    public interface IPhasedArrayTechnology
    {
        /// <summary>
        /// The phased array connectors of the instrument.
        /// </summary>
        IReadOnlyDictionary<ConnectorIdentifier, IPhasedArrayConnector> Connectors { get; }

        /// <summary>
        /// The time corrected gain of the phased array groups.
        /// </summary>
        ITimeCorrectedGain TimeCorrectedGain { get; }

        /// <summary>
        /// Generates the focal laws of a group.
        /// </summary>
        IBeamGenerator BeamGenerator { get; }

        /// <summary>
        /// Creates default beam generation parameters.
        /// </summary>
        IBeamGenerationParametersFactory DefaultBeamParametersFactory { get; }

        /// <summary>
        /// Creates the beam generation parameters of a group.
        /// </summary>
        IContextGroupBeamGenerationParametersFactory GroupBeamParametersFactory { get; }

        /// <summary>
        /// The connector of the given identifier.
        /// </summary>
        bool TryGetConnector(ConnectorIdentifier identifier, out IPhasedArrayConnector connector);
    }
}
