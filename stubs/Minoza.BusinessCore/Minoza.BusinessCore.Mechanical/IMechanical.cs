// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System.Collections.Generic;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.DigitalInput;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// The mechanics of the inspection: where the probes sit, the pitch-catch assemblies and the digital inputs wiring.
    /// </summary>
    public interface IMechanical
    {
        /// <summary>
        /// The digital inputs of the instrument.
        /// </summary>
        IReadOnlyList<IDigitalInputConfig> DigitalInputs { get; }

        /// <summary>
        /// Makes the commands the digital inputs run.
        /// </summary>
        IDigitalInputCommandFactory DigitalInputFactory { get; }

        /// <summary>
        /// Gets the positioning of the probe of <paramref name="group"/>; with no group, the positioning of the first
        /// connector. <paramref name="probePositioning"/> is always set.
        /// </summary>
        bool TryGetProbePositioning(IContextGroup group, ref IProbePositioning probePositioning);

        /// <summary>
        /// Recomputes the pitch-catch assembly on connector <paramref name="connectorIdentifier"/> for a TOFD inspection.
        /// </summary>
        void RefreshPitchCatchAssembly(uint connectorIdentifier, bool isReceiver);

        /// <summary>
        /// Brings the pitch-catch assembly on connector <paramref name="connectorIdentifier"/> back to a standard inspection.
        /// </summary>
        void RestorePitchCatchAssembly(uint connectorIdentifier);

        /// <summary>
        /// Gets the positioning of the pulser (or, with <paramref name="isReceiver"/>, the receiver) probe on connector
        /// <paramref name="connectorIdentifier"/>.
        /// </summary>
        bool TryGetProbePositioning(ConnectorIdentifier connectorIdentifier, bool isReceiver, out IProbePositioning probePositioning);

        /// <summary>
        /// Brings the positionings of the probes on connector <paramref name="connectorIdentifier"/> back to the part origin.
        /// </summary>
        void ResetProbePositioning(ConnectorIdentifier connectorIdentifier);

        /// <summary>
        /// Gives the probes on connector <paramref name="destination"/> the positionings of those on <paramref name="source"/>.
        /// </summary>
        void CloneProbePositioning(ConnectorIdentifier source, ConnectorIdentifier destination);

        /// <summary>
        /// Creates the pitch-catch assembly of <paramref name="pulser"/> and <paramref name="receiver"/>.
        /// </summary>
        IPitchCatchProbeAssembly CreatePitchCatchProbeAssembly(IConventionalProbe pulser, IConventionalProbe receiver);
    }
}
