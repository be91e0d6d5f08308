// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Calibration;
using Minoza.BusinessCore.FocalLaws;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.Conventional
{
    /// <summary>
    /// The conventional technology of the engine: its connectors, its time corrected gain and its beam generation.
    /// </summary>
    public interface IConventionalTechnology
    {
        /// <summary>
        /// The conventional connectors of the instrument.
        /// </summary>
        IReadOnlyDictionary<ConnectorIdentifier, IConventionalConnector> Connectors { get; }

        /// <summary>
        /// The time corrected gain of the conventional groups.
        /// </summary>
        ITimeCorrectedGain TimeCorrectedGain { get; }

        /// <summary>
        /// Creates the beam generation parameters of a group.
        /// </summary>
        IContextGroupBeamGenerationParametersFactory GroupBeamParametersFactory { get; }
    }
}
