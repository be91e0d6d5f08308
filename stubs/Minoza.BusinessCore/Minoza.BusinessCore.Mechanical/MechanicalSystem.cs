// Stand-in for Minoza.BusinessCore, the business and acquisition engine under the model, which can't be had.
using System;
using System.Collections.Generic;
using System.Linq;
using Minoza.BusinessCore.Conventional;
using Minoza.BusinessCore.DigitalInput;
using ConnectorIdentifier = Minoza.Model.UltrasoundTechnology.ConnectorIdentifier;

namespace Minoza.BusinessCore.Mechanical
{
    /// <summary>
    /// Keeps a probe positioning per group, the connectors refreshed for TOFD and the digital inputs.
    /// </summary>
    public sealed class MechanicalSystem : IMechanical, IDisposable
    {
        private const uint DigitalInputQuantity = 4;

        private readonly ProbePositioning _defaultPositioning = new ProbePositioning();
        private readonly Dictionary<uint, ProbePositioning> _groupPositionings = new Dictionary<uint, ProbePositioning>();
        private readonly Dictionary<uint, bool> _tofdConnectors = new Dictionary<uint, bool>();
        private readonly Dictionary<Tuple<uint, bool>, ProbePositioning> _connectorPositionings = new Dictionary<Tuple<uint, bool>, ProbePositioning>();
        private readonly List<PitchCatchProbeAssembly> _pitchCatchAssemblies = new List<PitchCatchProbeAssembly>();
        private readonly List<DigitalInputConfig> _digitalInputs;
        private readonly DigitalInputCommandFactory _digitalInputFactory = new DigitalInputCommandFactory();

        /// <summary>
        /// Creates the mechanics with four digital inputs and no probe positioned.
        /// </summary>
        public MechanicalSystem()
        {
            _digitalInputs = Enumerable.Range(1, (int)DigitalInputQuantity).Select(id => new DigitalInputConfig((uint)id)).ToList();
        }

        /// <inheritdoc/>
        public IReadOnlyList<IDigitalInputConfig> DigitalInputs => _digitalInputs;

        /// <inheritdoc/>
        public IDigitalInputCommandFactory DigitalInputFactory => _digitalInputFactory;

        /// <summary>
        /// The connectors refreshed for a TOFD inspection, with whether the receiver was refreshed last.
        /// </summary>
        public IReadOnlyDictionary<uint, bool> TofdConnectors => _tofdConnectors;

        /// <inheritdoc/>
        public bool TryGetProbePositioning(IContextGroup group, ref IProbePositioning probePositioning)
        {
            if (group == null)
            {
                probePositioning = _defaultPositioning;
                return false;
            }

            if (!_groupPositionings.TryGetValue(group.ID, out var positioning))
            {
                positioning = new ProbePositioning();
                _groupPositionings.Add(group.ID, positioning);
            }

            probePositioning = positioning;
            return true;
        }

        /// <inheritdoc/>
        public void RefreshPitchCatchAssembly(uint connectorIdentifier, bool isReceiver)
        {
            _tofdConnectors[connectorIdentifier] = isReceiver;
        }

        /// <inheritdoc/>
        public void RestorePitchCatchAssembly(uint connectorIdentifier)
        {
            _tofdConnectors.Remove(connectorIdentifier);
        }

        /// <inheritdoc/>
        public bool TryGetProbePositioning(ConnectorIdentifier connectorIdentifier, bool isReceiver, out IProbePositioning probePositioning)
        {
            if (connectorIdentifier == null)
            {
                probePositioning = null;
                return false;
            }

            probePositioning = GetConnectorPositioning(connectorIdentifier.Identifier, isReceiver);
            return true;
        }

        /// <inheritdoc/>
        public void ResetProbePositioning(ConnectorIdentifier connectorIdentifier)
        {
            GetConnectorPositioning(connectorIdentifier.Identifier, false).Reset();
            GetConnectorPositioning(connectorIdentifier.Identifier, true).Reset();
        }

        /// <inheritdoc/>
        public void CloneProbePositioning(ConnectorIdentifier source, ConnectorIdentifier destination)
        {
            GetConnectorPositioning(destination.Identifier, false).CopyFrom(GetConnectorPositioning(source.Identifier, false));
            GetConnectorPositioning(destination.Identifier, true).CopyFrom(GetConnectorPositioning(source.Identifier, true));
        }

        /// <inheritdoc/>
        public IPitchCatchProbeAssembly CreatePitchCatchProbeAssembly(IConventionalProbe pulser, IConventionalProbe receiver)
        {
            var assembly = new PitchCatchProbeAssembly(pulser, receiver);
            _pitchCatchAssemblies.Add(assembly);
            return assembly;
        }

        /// <summary>
        /// Releases the positionings and digital inputs.
        /// </summary>
        public void Dispose()
        {
            _defaultPositioning.Dispose();
            foreach (var positioning in _groupPositionings.Values)
            {
                positioning.Dispose();
            }

            foreach (var positioning in _connectorPositionings.Values)
            {
                positioning.Dispose();
            }

            foreach (var assembly in _pitchCatchAssemblies)
            {
                assembly.Dispose();
            }

            foreach (var digitalInput in _digitalInputs)
            {
                digitalInput.Dispose();
            }
        }

        private ProbePositioning GetConnectorPositioning(uint connectorIdentifier, bool isReceiver)
        {
            var key = Tuple.Create(connectorIdentifier, isReceiver);
            if (!_connectorPositionings.TryGetValue(key, out var positioning))
            {
                positioning = new ProbePositioning();
                _connectorPositionings.Add(key, positioning);
            }

            return positioning;
        }
    }
}
