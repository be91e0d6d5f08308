/*
 * Snapshots seven settings of every gate in the selector's current contexts, keyed by gate ID, and
 * writes them back on Restore. Restore walks the gates present at that time, so gates added after
 * construction are left as they are and gates removed since are skipped. A value is written only
 * when its gate ID was captured and the property is not read-only at that moment.
 */
using System.Collections.Generic;
using BaseUtil.Net.Value.Presentation;
using Minoza.Model.Tool;
using Minoza.Model.UltrasoundTechnology.Gate;

namespace Minoza.Model.UltrasoundTechnology.Calibration.StateRestorer
{
    class GatePropertyRestorer: IStateRestorer
    {
        private readonly IContextSelector _contextSelector;
        /// <summary>
        /// Each of these dictionaries maps a gate ID to one captured property; they are filled
        /// together in one loop, so all seven hold the same set of keys.
        /// </summary>
        private readonly Dictionary<uint, GateConfigurationType> _gateConfigurationTypes = new Dictionary<uint, GateConfigurationType>();
        private readonly Dictionary<uint, GatePeakType> _gatePeakTypes = new Dictionary<uint, GatePeakType>();
        private readonly Dictionary<uint, GateSynchronizationType> _gateSynchronizationTypes = new Dictionary<uint, GateSynchronizationType>();
        private readonly Dictionary<uint, bool> _gateIsEnabled = new Dictionary<uint, bool>();
        private readonly Dictionary<uint, double> _gateStartValues = new Dictionary<uint, double>();
        private readonly Dictionary<uint, double> _gateWidthValues = new Dictionary<uint, double>();
        private readonly Dictionary<uint, double> _gateThresholdValues = new Dictionary<uint, double>();

        public GatePropertyRestorer(IContextSelector contextSelector)
        {
            _contextSelector = contextSelector;
            // Contexts.Value is read here and again in Restore, so the gates written back are
            // those of whatever contexts object is current then.
            foreach (var gate in contextSelector.Contexts.Value.Gates)
            {
                // Assignment through the indexer, not Add, means two gates with the same ID
                // overwrite each other and the last one enumerated wins.
                _gateConfigurationTypes[gate.ID] = gate.ConfigurationType.Value;
                _gatePeakTypes[gate.ID] = gate.PeakType.Value;
                _gateSynchronizationTypes[gate.ID] = gate.SynchronizationType.Value;
                _gateStartValues[gate.ID] = gate.Start.Value;
                _gateWidthValues[gate.ID] = gate.Width.Value;
                _gateThresholdValues[gate.ID] = gate.Threshold.Value;
                _gateIsEnabled[gate.ID] = gate.IsEnabled.Value;
            }
        }

        public void Restore()
        {
            // Within each gate, IsEnabled is written first and the numeric start, width and
            // threshold last.
            foreach (var gate in _contextSelector.Contexts.Value.Gates)
            {
                bool gateIsEnabled;
                // Each IsReadOnly flag is read just before its own write, so it reflects any
                // change the writes above it have made to the gate.
                if (!gate.IsEnabled.IsReadOnly && _gateIsEnabled.TryGetValue(gate.ID, out gateIsEnabled))
                {
                    gate.IsEnabled.Value = gateIsEnabled;
                }

                GateConfigurationType gateConfigurationType;
                if (!gate.ConfigurationType.IsReadOnly && _gateConfigurationTypes.TryGetValue(gate.ID, out gateConfigurationType))
                {
                    gate.ConfigurationType.Value = gateConfigurationType;
                }

                GatePeakType gatePeakType;
                if (!gate.PeakType.IsReadOnly && _gatePeakTypes.TryGetValue(gate.ID, out gatePeakType))
                {
                    gate.PeakType.Value = gatePeakType;
                }

                GateSynchronizationType gateSynchronizationType;
                if (!gate.SynchronizationType.IsReadOnly && _gateSynchronizationTypes.TryGetValue(gate.ID, out gateSynchronizationType))
                {
                    gate.SynchronizationType.Value = gateSynchronizationType;
                }

                double startValue;
                if (!gate.Start.IsReadOnly && _gateStartValues.TryGetValue(gate.ID, out startValue))
                {
                    gate.Start.Value = startValue;
                }

                double widthValue;
                if (!gate.Width.IsReadOnly && _gateWidthValues.TryGetValue(gate.ID, out widthValue))
                {
                    gate.Width.Value = widthValue;
                }

                double thresholdValue;
                if (!gate.Threshold.IsReadOnly && _gateThresholdValues.TryGetValue(gate.ID, out thresholdValue))
                {
                    gate.Threshold.Value = thresholdValue;
                }
            }
        }
    }

}
